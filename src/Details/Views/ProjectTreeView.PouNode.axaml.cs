/*
 * Builds in code the visual for one program unit entry in the project tree: a horizontal row
 * holding a 20-pixel icon and the name, all bound to properties of the entry's data context.
 * NodeMessage.Message drives both the WithError style class and an error tooltip, IsUnavailable picks style
 * classes for the icon and context menu, and MenuItems fills the menu.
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

namespace BrariTix.Infrastructure.Details.Views
{
    public partial class ProjectTreeView : UserControl
    {
        private static Control BuildPouItem()
        {
            // The transparent brush makes empty parts of the row respond to the pointer, so
            // hovering or right-clicking anywhere on the row reaches the tooltip and context menu.
            var panel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Background = new ImmutableSolidColorBrush(Colors.Transparent)
            };
            panel.Classes.Add("ArrowToolTip");
            panel.BindClass("WithError", new Binding("NodeMessage.Message") { Converter = StringConverters.IsNotNullOrEmpty }, null);
            ToolTip.SetPlacement(panel, PlacementMode.RightEdgeAlignedBottom);
            // The tooltip is enabled only while NodeMessage.Message is non-empty, so entries without an
            // error show no empty tooltip.
            panel.Bind(ToolTip.ServiceEnabledProperty, new Binding("NodeMessage.Message") { Converter = StringConverters.IsNotNullOrEmpty });

            var contextMenu = new ContextMenu();
            panel.ContextMenu = contextMenu;
            contextMenu.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
            contextMenu.Bind(ItemsControl.ItemsSourceProperty, new Binding("MenuItems"));

            var toolTip = new ArrowToolTip();
            ToolTip.SetTip(panel, toolTip);
            toolTip.Severity = ToolTipSeverity.Error;
            toolTip.Bind(ArrowToolTip.TextProperty, new Binding("NodeMessage.Message"));
            toolTip.Bind(ArrowToolTip.HeaderTextProperty, new Binding("NodeMessage.Title"));

            var icon = new Image();
            panel.Children.Add(icon);
            icon.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
            // The two bindings are complementary, so the icon carries exactly one of the two
            // classes.
            icon.BindClass("AvailablePou", new Binding("!IsUnavailable"), null);
            icon.Width = 20;
            icon.Height = 20;
            icon.Stretch = Stretch.None;
            icon.VerticalAlignment = VerticalAlignment.Center;
            icon.Margin = new Thickness(5, 0, 5, 0);

            var name = new TextBlock();
            panel.Children.Add(name);
            name.Bind(TextBlock.TextProperty, new Binding("Name"));

            return panel;
        }
    }
}
