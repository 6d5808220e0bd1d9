/*
 * Asks the project tree to let the user choose a configurator device; OnClosed gets its id, or
 * None when the dialog is cancelled.
 */
using FunctionalProgramming;

namespace Application.Messages.ProjectTree;

public sealed class ShowConfiguratorDeviceSelectionView
{
    public ShowConfiguratorDeviceSelectionView(Func<Option<Guid>, Task> onClosed)
    {
        OnClosed = onClosed;
    }

    public Func<Option<Guid>, Task> OnClosed { get; }
}
