/*
 * An immutable message that pairs a task component id with a program name and an order. The
 * constructor checks these values before storing them.
 */
using System;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

public class AddLinkOfNonExistentProgramToTask
{
	/// <summary>
	/// Throws ArgumentException naming the parameter for an empty Guid, a negative order, or a
	/// null, empty or whitespace-only name. An order of 0 is accepted.
	/// </summary>
	public AddLinkOfNonExistentProgramToTask(Guid taskComponentUId, string programName, int order)
	{
		if (taskComponentUId == Guid.Empty)
		{
			throw new ArgumentException(null, nameof(taskComponentUId));
		}
		if (int.IsNegative(order))
		{
			throw new ArgumentException(null, nameof(order));
		}
		if (string.IsNullOrWhiteSpace(programName))
		{
			throw new ArgumentException(null, nameof(programName));
		}

		TaskComponentUId = taskComponentUId;
		ProgramName = programName;
		Order = order;
	}

	public Guid TaskComponentUId { get; }
	public string ProgramName { get; }
	public int Order { get; }
}
