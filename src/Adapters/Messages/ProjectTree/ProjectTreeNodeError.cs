/*
 * Immutable error text for a node: a message, plus an optional title and footer that stay null
 * when omitted.
 */
using Avalonia.Controls;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

public sealed class ProjectTreeNodeError
{
	public string? ErrorTitle { get; }
	public string? ErrorMessage { get; }
	public string? ErrorFooter { get; }
	public ProjectTreeNodeError(string errorMessage, string? errorTitle = null, string? errorFooter = null)
	{
		ErrorTitle = errorTitle;
		ErrorMessage = errorMessage;
		ErrorFooter = errorFooter;
	}
}
