/*
 * The dialogs the project tree shows: the removal confirmation with its "don't ask again" box,
 * the selection of programs to link to a task and a message box, built in code, and the
 * configurator device selection window. Each closes through its presenter's CloseViewCommand (the
 * window's close button answers as its No or Cancel); the tree view registers them with the presenter's ViewRegistrators while it is shown in a window.
 */
using System.Collections.Immutable;
using Application.Messages;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using BrariTix.Infrastructure.Adapters.Presenters;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;
using FunctionalProgramming;
using ProgramRow = BrariTix.Infrastructure.Adapters.ViewModels.ProgramLinkAdding.ProgramViewModel;
using R = BrariTix.Infrastructure.Properties.Resources;

namespace BrariTix.Infrastructure.Details.Views;

internal static class ProjectTreeDialogs
{
    /// <summary>
    /// Registers a handler for each of the four requests the tree presenter makes. The returned
    /// disposable removes all four together, so disposing it once stops the tree from opening
    /// dialogs over owner.
    /// </summary>
    public static IDisposable RegisterAll(ProjectTreePresenter tree, Window owner)
    {
        var registrations = new[]
        {
            tree.ConfirmActionView.Register(p => Show(owner, p.CloseViewCommand, Confirm(p))),
            tree.ProgramLinkAddingView.Register(p => Show(owner, p.CloseViewCommand, SelectPrograms(p))),
            tree.ConfiguratorDeviceSelectionView.Register(p => Show(owner, p.CloseViewCommand, Cancelled(new ConfiguratorDeviceSelectionWindow(p), p.OnCancel))),
            tree.MessageView.Register(data => ShowMessage(owner, data)),
        };
        return AgentModel.Disposable.Create(() => Array.ForEach(registrations, r => r.Dispose()));
    }

    /// <summary>
    /// The answer is the value passed to the presenter's close request, not anything from
    /// ShowDialog. The registration lives only while the dialog is up, and the using removes it on
    /// return. On close, the value is stored first and the window closed second, so result.Task is
    /// already complete when ShowDialog returns. TrySetResult keeps only the first value.
    /// </summary>
    private static async Task<T> Show<T>(Window owner, CloseViewRequest<T> close, Window dialog)
    {
        var result = new TaskCompletionSource<T>();
        using (close.Register(value => { result.TrySetResult(value); dialog.Close(); }))
        {
            await dialog.ShowDialog(owner);
            return await result.Task;
        }
    }

    /// <summary>
    /// The button bar is added before the body because a DockPanel stretches its last child over
    /// the remaining space. ShowMessage also relies on the bar being Children[0]. The window is 420
    /// by 300 and centred over its owner.
    /// </summary>
    private static Window Dialog(string title, Control body, params Button[] buttons)
    {
        var bar = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Spacing = 8 };
        foreach (var b in buttons) bar.Children.Add(b);
        var panel = new DockPanel { Margin = new Avalonia.Thickness(12) };
        DockPanel.SetDock(bar, Avalonia.Controls.Dock.Bottom);
        panel.Children.Add(bar);
        panel.Children.Add(body);
        return new Window { Title = title, Width = 420, Height = 300, Content = panel, WindowStartupLocation = WindowStartupLocation.CenterOwner };
    }

    /// <summary>
    /// Wraps a click handler in a plain text button so that Dialog calls stay one line each.
    /// </summary>
    private static Button Button(string text, Action click)
    {
        var button = new Button { Content = text };
        button.Click += (_, _) => click();
        return button;
    }

    /// <summary>The window's close button answers as the dialog's cancel does; a dialog the presenter closed answers no more.</summary>
    private static Window Cancelled(Window dialog, Action cancel)
    {
        // Closing from code, as Show does after the presenter answers, counts as programmatic and
        // skips cancel. Only a close the user starts, such as the title-bar button, runs it.
        dialog.Closing += (_, e) => { if (!e.IsProgrammatic) cancel(); };
        return dialog;
    }

    internal static Window Confirm(ConfirmActionPresenter p)
    {
        // The check box writes into the view model on every change. Its value therefore holds
        // whichever way the dialog ends, the close button included.
        var dontAskAgain = new CheckBox { Content = "Don't ask again", IsChecked = p.ViewModel.IsNotNeedConfirmation };
        dontAskAgain.IsCheckedChanged += (_, _) => p.ViewModel.IsNotNeedConfirmation = dontAskAgain.IsChecked == true;
        var body = new StackPanel { Spacing = 12, Children = { new TextBlock { Text = p.ViewModel.Message, TextWrapping = Avalonia.Media.TextWrapping.Wrap }, dontAskAgain } };
        var dialog = Dialog(R.AppTitle, body, Button(R.MessageBoxButton_Yes, p.HandleYes), Button(R.MessageBoxButton_No, p.HandleNo));
        return Cancelled(dialog, p.HandleNo);
    }

    internal static Window SelectPrograms(ProgramLinkAddingPresenter p)
    {
        // Several programs can be picked at once. When the converter gives a non-empty text for a
        // row's linked tasks, it is appended in brackets, so a converter result "T1" shows "Main
        // (T1)". Otherwise the row shows the bare name.
        var list = new ListBox { SelectionMode = SelectionMode.Multiple, ItemsSource = p.AddingViewModel.Programs };
        list.ItemTemplate = new Avalonia.Controls.Templates.FuncDataTemplate<ProgramRow>((row, _) => new TextBlock
        {
            Text = new Adapters.Converters.LinkedTaskNamesToStringConverter().Convert(row.LinkedTaskNames, typeof(string), null,
                System.Globalization.CultureInfo.CurrentCulture) is string { Length: > 0 } tasks ? $"{row.Name}  ({tasks})" : row.Name
        });
        // OK hands the list's selection at that moment to OnSave.
        var dialog = Dialog(p.AddingViewModel.Title, list, Button(R.MessageBoxButton_Ok, () => p.OnSave(list.SelectedItems!)), Button(R.MessageBoxButton_Cancel, p.OnCancel));
        return Cancelled(dialog, p.OnCancel);
    }

    private static async Task<bool?> ShowMessage(Window owner, MessageData data)
    {
        // Dialog is built with no buttons, and the OK button is added afterwards to the bar, which
        // is the panel's first child. OK closes the window directly, since there is no presenter
        // to answer.
        var dialog = Dialog(data.Header ?? R.AppTitle, new TextBlock { Text = data.Content, TextWrapping = Avalonia.Media.TextWrapping.Wrap });
        ((StackPanel)((DockPanel)dialog.Content!).Children[0]).Children.Add(Button(R.MessageBoxButton_Ok, dialog.Close));
        await dialog.ShowDialog(owner);
        // Answers true however the box was closed, by OK or by the window's close button.
        return true;
    }
}
