/*
 * Builds the tree-cell control for POU and task-manager nodes, bound to a data context that
 * exposes Name, ErrorMessage, IsUnavailable and a collection of menu items. Both builders call one
 * shared method, passing the binding path for the context-menu items and the style class the icon
 * gets when the component is available.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;

namespace BrariTix.Infrastructure.Details.Views;

public partial class ProjectTreeView : UserControl
{
    internal static Control BuildPouNode() => BuildComponentNode("PouMenuItems", "AvailablePou");

    internal static Control BuildTaskManagerNode() => BuildComponentNode("TaskManagerMenuItems", "AvailableTaskManager");

    static Control BuildComponentNode(string menuItemsPath, string availableClass)
    {
        var cellPanel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Background = Brushes.Transparent
        };
        // The Error class and the tooltip both turn on only when ErrorMessage is neither null nor
        // empty.
        cellPanel.BindClass("Error", new Binding("ErrorMessage") { Converter = StringConverters.IsNotNullOrEmpty }, null);
        ToolTip.SetVerticalOffset(cellPanel, -20d);
        ToolTip.SetPlacement(cellPanel, PlacementMode.Pointer);
        cellPanel.Bind(ToolTip.ServiceEnabledProperty, new Binding("ErrorMessage") { Converter = StringConverters.IsNotNullOrEmpty });

        var treeDropDown = new ContextMenu();
        cellPanel.ContextMenu = treeDropDown;
        treeDropDown.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
        // The menu's items come from whichever path the caller passed, so each node type shows its
        // own menu.
        treeDropDown.Bind(ItemsControl.ItemsSourceProperty, new Binding(menuItemsPath));

        var tipLabel = new TextBlock { TextWrapping = TextWrapping.Wrap };
        ToolTip.SetTip(cellPanel, tipLabel);
        tipLabel.Bind(TextBlock.TextProperty, new Binding("ErrorMessage"));

        var icon = new Image();
        cellPanel.Children.Add(icon);
        icon.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
        // The "!" negates the binding, so exactly one of the two icon classes applies at any time.
        icon.BindClass(availableClass, new Binding("!IsUnavailable"), null);
        icon.Stretch = Stretch.None;
        icon.VerticalAlignment = VerticalAlignment.Center;
        icon.Margin = new Thickness(5d, 0d, 5d, 0d);

        var treeLabel = new TextBlock();
        cellPanel.Children.Add(treeLabel);
        treeLabel.Bind(TextBlock.TextProperty, new Binding("Name"));

        return cellPanel;
    }
}
