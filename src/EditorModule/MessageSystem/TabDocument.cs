/*
 * An editor tab of a project component: its Id is the component's unique id as text.
 */
using Dock.Model.Mvvm.Controls;

namespace EditorModule.MessageSystem;

public abstract class TabDocument : Document
{
    protected TabDocument(Guid uniqueId)
    {
        UniqueId = uniqueId;
        Id = uniqueId.ToString();
    }

    public Guid UniqueId { get; }

    public abstract bool IsModified();
}
