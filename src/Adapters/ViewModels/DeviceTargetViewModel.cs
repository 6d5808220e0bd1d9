/*
 * A device target in the new-project wizard: name, icon and modifications.
 */
using System.Collections.Immutable;

namespace BrariTix.Infrastructure.Adapters.ViewModels;

/// <summary>
/// Every property is get-only and set once in the constructor, so a target never changes after it
/// is built.
/// </summary>
public sealed class DeviceTargetViewModel : ViewModelBase
{
    public DeviceTargetViewModel(Guid targetUniqueId, string displayName, string targetFileName,
                                 ImmutableArray<ModificationViewModel> modifications, string iconUri)
    {
        TargetUniqueId = targetUniqueId;
        DisplayName = displayName;
        TargetFileName = targetFileName;
        Modifications = modifications;
        IconUri = iconUri;
    }

    public Guid TargetUniqueId { get; }
    public string DisplayName { get; }
    public string TargetFileName { get; }
    /// <summary>
    /// The device parameters page picks the first of these as the default when this target is
    /// selected.
    /// </summary>
    public ImmutableArray<ModificationViewModel> Modifications { get; }
    public string IconUri { get; }
}
