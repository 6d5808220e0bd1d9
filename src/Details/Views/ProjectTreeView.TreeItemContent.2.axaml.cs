/*
 * Builds in code the control that displays each project tree item: an EditableBlock that switches
 * between a name display and a rename text box. Rename commands are taken from the enclosing
 * view's DataContext, while text, icon, error and menu bindings use the item's own DataContext.
 */
using Alta.Themes.Controls;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;
using MsBox.Avalonia;
using BrariTix.Infrastructure.Adapters.Presenters;

namespace BrariTix.Infrastructure.Details.Views;

public partial class ProjectTreeView : UserControl
{
    private Control CreateTreeItemContent()
    {
        // The nearest ancestor UserControl supplies the rename commands, so every item shares the
        // commands of the view that contains the tree.
        var presenterSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(UserControl) };
        var itemSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(TreeViewItem) };

        var item = new EditableBlock();
        item.Bind(EditableBlock.CommitChangesCommandProperty,
            new Binding("DataContext.CommitRenameCommand") { RelativeSource = presenterSource, FallbackValue = "?" });
        item.Bind(EditableBlock.CancelChangesCommandProperty,
            new Binding("DataContext.CancelRenameCommand") { RelativeSource = presenterSource, FallbackValue = "?" });
        // The enclosing TreeViewItem's DataContext is passed as the parameter, which tells the
        // shared commands which item is being renamed.
        item.Bind(EditableBlock.CommandParameterProperty,
            new Binding("DataContext") { RelativeSource = itemSource });
        item.Bind(EditableBlock.ImageProperty, new Binding("Icon"));
        item.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
        // The same flag that adds the UnavailableComponent class also enables the tooltip, so only
        // unavailable items show one.
        item.Bind(ToolTip.ServiceEnabledProperty, new Binding("IsUnavailable"));
        item.Bind(EditableBlock.DisplayTextProperty, new Binding("DisplayName"));
        item.Bind(EditableBlock.ErrorMessageProperty, new Binding("ErrorMessage"));
        // Each item starts in display mode, showing OriginalControl.
        item.IsEditing = false;

        var editBox = new TextBox();
        item.EditableControl = editBox;
        // Edits go to EditedName, while the display reads Name, so typing does not change the
        // shown name.
        editBox.Bind(TextBox.TextProperty, new Binding("EditedName"));

        var original = new StackPanel();
        item.OriginalControl = original;
        // If no ControlWithTooltip resource is found, the cast yields null.
        original.Theme = this.FindResource("ControlWithTooltip") as ControlTheme;
        var nameBlock = new TextBlock();
        original.Children.Add(nameBlock);
        nameBlock.Bind(TextBlock.TextProperty, new Binding("Name"));

        var contextMenu = new ContextMenu();
        item.ContextMenu = contextMenu;
        contextMenu.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
        // Menu entries come from each item's own ContextMenuItems.
        contextMenu.Bind(ItemsControl.ItemsSourceProperty, new Binding("ContextMenuItems"));

        return item;
    }
}
