/*
 * A modification of a device target.
 */
namespace ProjectTree.Messages;

public sealed class ModificationData
{
    public ModificationData(string id, string displayName)
    {
        Id = id;
        DisplayName = displayName;
    }

    public string Id { get; }
    public string DisplayName { get; }
}
