/*
 * Tells the project tree that the project was saved.
 */
namespace Application.Messages.ProjectTree;

public sealed class MarkAsSaved
{
}
