/*
 * The program's message boxes (MessageBox.Avalonia) and its system error window. A message box
 * answers with the ButtonResult of the clicked button, found by its text; a closed box answers
 * None. ShowError opens the system error window over the main window, or on its own when there is
 * none yet.
 */
using AgentModel.Contract;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using BrariTix.Infrastructure.Adapters;
using BrariTix.Infrastructure.Adapters.Presenters;
using BrariTix.Infrastructure.Details.Views;
using MsBox.Avalonia;
using MsBox.Avalonia.Dto;
using MsBox.Avalonia.Enums;
using MsBox.Avalonia.Models;

namespace BrariTix.Infrastructure.Details;

internal sealed class ShowMessage : IShowMessage
{
    /// <summary>
    /// The warning and information boxes differ only in the icon they pass to Show.
    /// </summary>
    public Task<ButtonResult> ShowWarning(string content, IEnumerable<ButtonDefinition> buttons, string? header, Window owner) =>
        Show(content, buttons, header, owner, Icon.Warning);

    public Task<ButtonResult> ShowInformation(string content, IEnumerable<ButtonDefinition> buttons, string? header, Window owner) =>
        Show(content, buttons, header, owner, Icon.Info);

    public async Task ShowError(IAgent<Exception> errorHandler)
    {
        var owner = MainWindow();
        // Without a main window, a new window that is never shown supplies the storage provider
        // and launcher the error presenter needs.
        var storage = owner ?? new Window();
        var view = new SystemErrorView(new SystemErrorPresenter(storage.StorageProvider, storage.Launcher, errorHandler));
        // A modal dialog is used only over a visible main window.
        if (owner is { IsVisible: true })
        {
            await view.ShowDialog(owner);
        }
        else
        {
            // Otherwise the view opens as an ordinary window, and this source makes the method
            // still return only once it has closed. TrySetResult lets a repeated Closed pass
            // without throwing.
            var closed = new TaskCompletionSource();
            view.Closed += (_, _) => closed.TrySetResult();
            view.Show();
            await closed.Task;
        }
    }

    /// <summary>
    /// The buttons are copied into an array, a null header becomes the program title, and the box
    /// is centred over owner.
    /// </summary>
    internal static async Task<ButtonResult> Show(string content, IEnumerable<ButtonDefinition> buttons, string? header, Window owner, Icon icon)
    {
        var box = MessageBoxManager.GetMessageBoxCustom(new MessageBoxCustomParams
        {
            ButtonDefinitions = buttons.ToArray(),
            ContentTitle = header ?? Properties.Resources.AppTitle,
            ContentMessage = content,
            Icon = icon,
            WindowStartupLocation = WindowStartupLocation.CenterOwner
        });
        // The box answers with the text of the clicked button, which ToButtonResult turns into a
        // ButtonResult.
        return ToButtonResult(await box.ShowWindowDialogAsync(owner));
    }

    /// <summary>
    /// Matching is by the theme's localized button captions, so a button whose text is none of Yes,
    /// No, Cancel or Ok gives None. A null answer also gives None. If the Yes caption reads "Yes",
    /// a button labelled "Yes" gives ButtonResult.Yes.
    /// </summary>
    internal static ButtonResult ToButtonResult(string? clicked) =>
        clicked == Alta.Themes.Properties.Resources.MessageBoxButton_Yes ? ButtonResult.Yes
        : clicked == Alta.Themes.Properties.Resources.MessageBoxButton_No ? ButtonResult.No
        : clicked == Alta.Themes.Properties.Resources.MessageBoxButton_Cancel ? ButtonResult.Cancel
        : clicked == Alta.Themes.Properties.Resources.MessageBoxButton_Ok ? ButtonResult.Ok
        : ButtonResult.None;

    /// <summary>
    /// Null when the application has no classic desktop lifetime or no main window yet.
    /// </summary>
    private static Window? MainWindow() =>
        (Avalonia.Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
}
