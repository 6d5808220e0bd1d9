/*
 * An editor tab of a project component: its Id is the component's unique id as text; DocumentUrn
 * names the kind of document.
 */
using Dock.Model.Mvvm.Controls;
using UniformResourceName;

namespace EditorModule.MessageSystem;

public abstract class TabDocument : Document
{
    protected TabDocument(Guid uniqueId)
    {
        UniqueId = uniqueId;
        Id = uniqueId.ToString();
    }

    public Guid UniqueId { get; }

    /// <summary>The kind of document: its editor plug-in or extension.</summary>
    public Urn DocumentUrn { get; init; } = null!;

    public abstract bool IsModified();
}
