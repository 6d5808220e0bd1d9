/*
 * The wizard's settings page: project name, folder (typed or picked) and author. The name box has
 * the focus when the wizard opens. Editing the name re-checks it and carries it into the folder's
 * last part; editing the folder re-checks it. The checks' messages show under the boxes.
 */
using Avalonia.Controls;
using BrariTix.Infrastructure.Adapters.Presenters;

namespace BrariTix.Infrastructure.Details.Views;

public partial class NewProjectSettingsPage : UserControl
{
    public NewProjectSettingsPage()
    {
        InitializeComponent();
    }

    private void OnFileNameChanged(object? sender, TextChangedEventArgs e)
    {
        if (DataContext is NewProjectSettingsPresenter presenter && FileNameBox.IsKeyboardFocusWithin)
        {
            presenter.UpdateErrorsCommand.Execute(null);
            presenter.UpdateProjectPathCommand?.Execute(null);
        }
    }

    private void OnPathChanged(object? sender, TextChangedEventArgs e)
    {
        if (DataContext is NewProjectSettingsPresenter presenter && PathBox.IsKeyboardFocusWithin)
        {
            presenter.UpdateErrorsCommand.Execute(null);
        }
    }
}
