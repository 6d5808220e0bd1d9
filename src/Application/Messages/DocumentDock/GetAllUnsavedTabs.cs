/*
 * Asks the document dock for its modified tabs.
 */
namespace Application.Messages.DocumentDock;

public sealed class GetAllUnsavedTabs
{
}
