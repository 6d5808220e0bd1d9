/*
 * Closes every editor tab.
 */
namespace Application.Messages;

public sealed class CloseAllDocuments
{
}
