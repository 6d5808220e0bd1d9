/*
 * The device page of the new-project wizard: the targets and the chosen target and modification.
 */
using System.Collections.ObjectModel;

namespace BrariTix.Infrastructure.Adapters.ViewModels.NewProject;

public sealed class NewProjectDeviceParametersViewModel : ViewModelBase
{
    private DeviceTargetViewModel? _selectedDeviceTarget;
    private ModificationViewModel? _selectedModification;

    public NewProjectDeviceParametersViewModel(IEnumerable<DeviceTargetViewModel> targets)
    {
        // The targets are copied into a new collection, so later changes to the source sequence do
        // not show here.
        Children = new ObservableCollection<DeviceTargetViewModel>(targets);
    }

    public ObservableCollection<DeviceTargetViewModel> Children { get; }

    public DeviceTargetViewModel? SelectedDeviceTarget
    {
        get => _selectedDeviceTarget;
        set
        {
            // The modification is reset only when SetProperty reports that the target actually
            // changed.
            if (SetProperty(ref _selectedDeviceTarget, value))
            {
                // Defaults to the target's first modification; a null target gives null.
                SelectedModification = value?.Modifications.FirstOrDefault();
            }
        }
    }

    public ModificationViewModel? SelectedModification { get => _selectedModification; set => SetProperty(ref _selectedModification, value); }
}
