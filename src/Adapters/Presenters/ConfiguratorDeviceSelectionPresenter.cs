/*
 * Presents the devices offered for import and closes its view with the chosen device, or with none
 * when the user cancels.
 */
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using FunctionalProgramming;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public sealed class ConfiguratorDeviceSelectionPresenter : ObservableObject
{
    public ObservableCollection<ConfiguratorDeviceViewModel> Devices { get; }

    public CloseViewRequest<Option<ConfiguratorDeviceViewModel>> CloseViewCommand { get; }

    private ConfiguratorDeviceViewModel? _selectedItem;
    public ConfiguratorDeviceViewModel? SelectedItem
    {
        get => _selectedItem;
        set => SetProperty(ref _selectedItem, value);
    }

    public ConfiguratorDeviceSelectionPresenter(ObservableCollection<ConfiguratorDeviceViewModel> devices)
    {
        Devices = devices;
        // Preselects the first device; an empty list leaves nothing selected.
        SelectedItem = Devices.FirstOrDefault();
        CloseViewCommand = new CloseViewRequest<Option<ConfiguratorDeviceViewModel>>();
    }

    public void OnCancel() => CloseViewCommand.Execute(Prelude.None);

    /// <summary>
    /// Hands the current selection to the closing callback, converted to the Option type the
    /// request carries.
    /// </summary>
    public void OnImport() => CloseViewCommand.Execute(SelectedItem);
}
