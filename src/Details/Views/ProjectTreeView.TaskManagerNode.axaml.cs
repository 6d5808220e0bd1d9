/*
 * Builds, in code, each project tree entry as a horizontal row holding an icon and a name, with
 * all content coming from bindings on the row's data context. Both the error styling and the
 * tooltip hinge on whether NodeMessage.Message is non-empty. IsUnavailable drives the classes on the
 * icon and the context menu.
 */
using System;
using Alta.Themes.Controls;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using FunctionalProgramming;
using BrariTix.Infrastructure.DI;
namespace BrariTix.Infrastructure.Details.Views;

public partial class ProjectTreeView : UserControl
{
    /// <summary>
    /// Builds the visual of the task manager entry with its error tooltip.
    /// </summary>
    private static Control BuildTaskManagerItem(IServiceProvider serviceProvider)
    {
        // A non-null background lets the whole row, not just its children, receive pointer input
        // for the tooltip and context menu.
        var panel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Background = new ImmutableSolidColorBrush(Colors.Transparent)
        };
        panel.Classes.Add("ArrowToolTip");
        panel.BindClass("WithError",
            new Binding("NodeMessage.Message") { Converter = StringConverters.IsNotNullOrEmpty }, null);
        ToolTip.SetPlacement(panel, PlacementMode.RightEdgeAlignedTop);
        // The tip is always attached below, but it only shows when a message exists, so error-free
        // entries show no tooltip.
        panel.Bind(ToolTip.ServiceEnabledProperty,
            new Binding("NodeMessage.Message") { Converter = StringConverters.IsNotNullOrEmpty });

        var contextMenu = new ContextMenu();
        panel.ContextMenu = contextMenu;
        // The menu items come from the entry's MenuItems, and the class lets styles treat
        // menus of unavailable entries differently.
        contextMenu.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
        contextMenu.Bind(ItemsControl.ItemsSourceProperty, new Binding("MenuItems"));

        var toolTip = new ArrowToolTip
        {
            Severity = ToolTipSeverity.Error
        };
        ToolTip.SetTip(panel, toolTip);
        toolTip.Bind(ArrowToolTip.TextProperty, new Binding("NodeMessage.Message"));
        toolTip.Bind(ArrowToolTip.HeaderTextProperty, new Binding("NodeMessage.Title"));

        var icon = new Image();
        panel.Children.Add(icon);
        icon.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
        // The negated binding means exactly one of the two classes applies at any time.
        icon.BindClass("AvailableTaskManager", new Binding("!IsUnavailable"), null);
        icon.Width = 20d;
        icon.Height = 20d;
        // With no stretching, the image keeps its own size and is centred within the 20 by 20 box.
        icon.Stretch = Stretch.None;
        icon.VerticalAlignment = VerticalAlignment.Center;
        icon.Margin = new Thickness(5d, 0d, 5d, 0d);

        var name = new TextBlock();
        panel.Children.Add(name);
        name.Bind(TextBlock.TextProperty, new Binding("Name"));

        return panel;
    }
}
