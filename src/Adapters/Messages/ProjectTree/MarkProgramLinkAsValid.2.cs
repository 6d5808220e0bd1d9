/*
 * An immutable message for a task id, an execution order, a program name and a byte image. Each
 * value is validated before it is stored.
 */
using System;
using System.Collections.Immutable;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

public sealed class MarkProgramLinkAsValid
{
	/// <summary>
	/// Checks run in a fixed order: id, order, name, image. The first failure throws
	/// ArgumentException naming that parameter. Order 0 passes, but a zero-length image does not.
	/// </summary>
	public MarkProgramLinkAsValid(Guid taskComponentUId, int order, string programName, ImmutableArray<byte> image)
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
		
		if (image.IsEmpty)
		{
			throw new ArgumentException(null, nameof(image));
		}
		
		TaskComponentUId = taskComponentUId;
		Order = order;
		ProgramName = programName;
		Image = image;
	}

	public Guid TaskComponentUId { get; }
	public string ProgramName { get; }
	public int Order { get; }
	public ImmutableArray<byte> Image { get; }
}
