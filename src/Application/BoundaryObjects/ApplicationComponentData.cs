/*
 * One component of the running program: name, version, group and an optional link to its version history.
 */
namespace Application.BoundaryObjects;

public sealed class ApplicationComponentData
{
    public ApplicationComponentData(string name, string version, string groupName, string? versionHistoryLink = null)
    {
        Name = name;
        Version = version;
        GroupName = groupName;
        VersionHistoryLink = versionHistoryLink;
    }

    public string Name { get; }
    public string Version { get; }
    public string GroupName { get; }
    public string? VersionHistoryLink { get; }
}
