/*
 * A device target: its id, name, file and modifications.
 */
using System.Collections.Immutable;

namespace ProjectTree.Messages;

/// <summary>
/// Announce finds the project's target by comparing UniqueId's text with the stored target value,
/// ignoring case.
/// </summary>
public sealed class TargetData
{
    public TargetData(Guid uniqueId, string displayName, string fileName, ImmutableArray<ModificationData> modifications)
    {
        UniqueId = uniqueId;
        DisplayName = displayName;
        FileName = fileName;
        // Announce shows the DisplayName of the modification whose Id matches, else keeps the raw
        // id.
        Modifications = modifications;
    }

    public Guid UniqueId { get; }
    public string DisplayName { get; }
    public string FileName { get; }
    public ImmutableArray<ModificationData> Modifications { get; }
}
