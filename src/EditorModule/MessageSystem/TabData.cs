/*
 * A modified editor tab: its component id, document kind and title.
 */
using UniformResourceName;

namespace EditorModule.MessageSystem;

public sealed class TabData
{
    public TabData(Guid uniqueId, Urn documentUrn, string title)
    {
        UniqueId = uniqueId;
        DocumentUrn = documentUrn;
        Title = title;
    }

    public Guid UniqueId { get; }
    public Urn DocumentUrn { get; }
    public string Title { get; }
}
