/*
 * The new-project wizard: shows the wizard's current page (settings, then device), and closes with
 * the wizard's view model on Create or with null on Cancel. When it opens, the project name is set
 * to the first free default name in the default folder.
 */
using Avalonia.Controls;
using BrariTix.Infrastructure.Adapters.Presenters;
using MsBox.Avalonia.Enums;

namespace BrariTix.Infrastructure.Details.Views;

public partial class NewProjectWindow : Window
{
    public NewProjectWindow()
    {
        InitializeComponent();
    }

    public NewProjectWindow(NewProjectPresenter presenter, MessageBoxPresenter messageBoxPresenter) : this()
    {
        DataContext = presenter;
        this.WhenOpened(() => presenter.CloseViewCommand.Register(result => Close(result)));
        this.WhenOpened(() => presenter.MessageView.Register(async message =>
            await messageBoxPresenter.ShowMessage(message, this) is ButtonResult.Yes or ButtonResult.Ok));
        Opened += (_, _) =>
        {
            presenter.NavigateToSettingsViewCommand?.Execute(null);
            presenter.UpdateDefaultProjectFileNameCommand?.Execute(null);
        };
    }
}
