/*
 * The tab that is about to close; a handler sets Canceled to keep it open.
 */
namespace EditorModule.MessageSystem;

public class DockableClosingArgs : EventArgs
{
    public DockableClosingArgs(TabDocument tab)
    {
        Tab = tab;
    }

    public TabDocument Tab { get; }

    public bool Canceled { get; set; }
}
