namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

internal sealed class ClosingCancelled
{
}
