/*
 * The device node: its connection settings editor and state, and its children (library manager,
 * task manager, POU folder, communications).
 */
using System.Collections.ObjectModel;
using Application;
using UniformResourceName;

namespace BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

/// <summary>
/// Gives a device node the base identity, with instanceName as Name and modificationName as
/// DisplayName, plus the id and plug-in of its connection settings.
/// </summary>
public sealed class DeviceViewModel : NewProjectTreeItemViewModel, IComponentContainer
{
    public DeviceViewModel(Guid uid, string instanceName, string modificationName, Urn pluginUrn,
        Urn connectionSettingsPluginUrn, Guid connectionSettingsUId)
        : base(uid, instanceName, pluginUrn, modificationName)
    {
        ConnectionSettingsPluginUrn = connectionSettingsPluginUrn;
        ConnectionSettingsUId = connectionSettingsUId;
    }

    public Guid ConnectionSettingsUId { get; }
    public Urn ConnectionSettingsPluginUrn { get; }
    public ObservableCollection<ViewModelBase> Items { get; } = [];

    /// <summary>
    /// SetProperty notifies the view only when the new status differs from the current one.
    /// </summary>
    public ConnectionStatus ConnectionStatus { get => _connectionStatus; set => SetProperty(ref _connectionStatus, value); }
    private ConnectionStatus _connectionStatus;

    /// <summary>
    /// Always false, so Delete never removes a device node.
    /// </summary>
    public override bool CanRemove() => false;
}
