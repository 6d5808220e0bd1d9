/*
 * Marks the question whether to save the current project before another one is opened or created.
 */
namespace Application.Messages.Headers;

public sealed class ProjectPreviousSavingHeader
{
}
