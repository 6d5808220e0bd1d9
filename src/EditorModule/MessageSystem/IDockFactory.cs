/*
 * A dock factory that can close a tab without asking to save it.
 */
using Dock.Model.Core;

namespace EditorModule.MessageSystem;

public interface IDockFactory
{
    void ForceCloseTabDocument(IDockable dockable);
}
