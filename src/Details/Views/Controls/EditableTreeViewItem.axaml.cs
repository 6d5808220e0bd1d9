/*
 * A tree item that stays expanded and turns a double-tap or Enter into the Edit command, Delete
 * into Remove and F2 into Rename. It reads these commands from inheritable attached properties and
 * runs each with its DataContext once CanExecute allows it. Event handlers are hooked when the
 * item joins the visual tree and unhooked when it leaves. On a context request it tries to focus
 * the source control and, failing that, Panel ancestors in turn.
 */
using System;
using Alta.Themes.Controls;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using FunctionalProgramming;
using System.Windows.Input;

namespace BrariTix.Infrastructure.Details.Views.Controls;

public class EditableTreeViewItem : TreeViewItem
{
    public EditableTreeViewItem()
    {
        IsExpanded = true;
    }

    /// <summary>
    /// Returning TreeViewItem lets the themes for a standard TreeViewItem style this subclass.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(TreeViewItem);


    /// <summary>
    /// The owner is ProjectTree and inherits is true, so a command set on the tree or an ancestor
    /// reaches every item beneath it.
    /// </summary>
    public static readonly AttachedProperty<ICommand> EditCommandProperty = AvaloniaProperty.RegisterAttached<ProjectTree, AvaloniaObject, ICommand>("EditCommand", inherits: true);
    public static ICommand GetRenameCommand(Control element) => element.GetValue<ICommand>(RenameCommandProperty);
    public static void SetRenameCommand(Control element, ICommand value) => element.SetValue(RenameCommandProperty, value);

    public static readonly AttachedProperty<ICommand> RemoveCommandProperty = AvaloniaProperty.RegisterAttached<ProjectTree, AvaloniaObject, ICommand>("RemoveCommand", inherits: true);
    public static ICommand GetRemoveCommand(Control element) => element.GetValue<ICommand>(RemoveCommandProperty);
    public static void SetRemoveCommand(Control element, ICommand value) => element.SetValue(RemoveCommandProperty, value);

    public static readonly AttachedProperty<ICommand> RenameCommandProperty = AvaloniaProperty.RegisterAttached<ProjectTree, AvaloniaObject, ICommand>("RenameCommand", inherits: true);
    public static ICommand GetEditCommand(Control element) => element.GetValue<ICommand>(EditCommandProperty);
    public static void SetEditCommand(Control element, ICommand value) => element.SetValue(EditCommandProperty, value);

    /// <summary>
    /// Called whenever a child container is prepared, so items added later also keep this item
    /// expanded.
    /// </summary>
    private void OnContainerPrepared(object sender, ContainerPreparedEventArgs e) => IsExpanded = true;

    protected override void OnHeaderDoubleTapped(TappedEventArgs e)
    {
        TryExecuteEditCommand();
        // Marking the event handled stops it from going on to further handlers.
        e.Handled = true;
    }

    private void OnDoubleTapped(object sender, TappedEventArgs e)
    {
        TryExecuteEditCommand();
        e.Handled = true;
    }

    /// <summary>
    /// Enter, Delete and F2 count as handled even when the command refuses to run. Any other key
    /// goes to the base handling.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e)
    {
        switch (e.Key)
        {
            case Key.Enter:
                TryExecuteEditCommand();
                e.Handled = true;
                break;

            case Key.Delete:
                TryExecuteRemoveCommand();
                e.Handled = true;
                break;

            case Key.F2:
                TryExecuteRenameCommand();
                e.Handled = true;
                break;

            default:
                base.OnKeyDown(e);
                break;
        }
    }

    private void TryExecuteEditCommand()
    {
        var command = GetValue(EditCommandProperty);
        if (command.CanExecute(DataContext))
        {
            command.Execute(DataContext);
        }
    }

    private void TryExecuteRenameCommand()
    {
        // Only the item's own header is searched, not the item itself. Without an EditableBlock,
        // F2 does nothing and no command runs.
        var editableBlock = HeaderPresenter.FindDescendantOfType<EditableBlock>(false);
        if (editableBlock == null)
        {
            return;
        }

        var command = GetValue(RenameCommandProperty);
        if (command.CanExecute(DataContext))
        {
            command.Execute(DataContext);
            // After the command runs, the editor's text is selected and it takes focus so typing
            // replaces the name.
            editableBlock.TrySelectAllAndSetFocusInEditableControl();
        }
    }

    private void TryExecuteRemoveCommand()
    {
        var command = GetValue(RemoveCommandProperty);
        if (command.CanExecute(DataContext))
        {
            command.Execute(DataContext);
        }
    }

    protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
    {
        // These subscriptions match the removals in OnDetachedFromVisualTree, so an item that has
        // left the tree keeps no handlers.
        ContainerPrepared += OnContainerPrepared;
        base.OnAttachedToVisualTree(e);
        DoubleTapped += OnDoubleTapped;
        // Listening for both Tunnel and Bubble catches the context request on its way down and on
        // its way back up.
        AddHandler(ContextRequestedEvent, OnContextRequested, RoutingStrategies.Tunnel | RoutingStrategies.Bubble);
    }

    protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
    {
        ContainerPrepared -= OnContainerPrepared;
        base.OnDetachedFromVisualTree(e);
        DoubleTapped -= OnDoubleTapped;
        RemoveHandler(ContextRequestedEvent, OnContextRequested);
    }

    private static void OnContextRequested(object sender, ContextRequestedEventArgs e)
    {
        // When the source control does not take focus, the request falls back to
        // FocusAncestorControl on that control.
        e.Source.AsOption()
            .Map(source => (Control)source)
            .If(control => !control.Focus(), FocusAncestorControl);
    }

    /// <summary>
    /// Recursive: it finds the nearest Panel above the control and, if that panel refuses focus,
    /// repeats from the panel upward. For example, with an item inside a StackPanel inside a Grid,
    /// a StackPanel that refuses focus leads to the Grid. It stops when a panel takes focus or no
    /// Panel is left.
    /// </summary>
    public static void FocusAncestorControl(Control control)
    {
        control.FindAncestorOfType<Panel>(false).AsOption().Tap(panel =>
        {
            Prelude.Some(panel)
                .If(_ => !panel.Focus(), FocusAncestorControl);
        });

    }
}
