/*
 * Builds the visuals for two kinds of project tree rows in code, and each builder returns a panel
 * whose bindings resolve against the row's data context. The communications row shows a fixed SVG
 * icon, the item's Name and a context menu filled from the item. The component row switches style
 * classes, its tooltip and its icon class on IsUnavailable, and it shows the item's Signature at
 * the right edge. The service provider is needed only to resolve the communications SVG.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Svg;

namespace BrariTix.Infrastructure.Details.Views
{
    public partial class ProjectTreeView : UserControl
    {
        private partial class ItemTemplates
        {
            public static object BuildCommunicationsItem(IServiceProvider serviceProvider)
            {
                // A transparent background, unlike a null one, makes the empty parts of the row
                // hit-testable, so right-clicks and hovering anywhere on the row reach the panel.
                var panel = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Background = Brushes.Transparent
                };

                var contextMenu = new ContextMenu();
                // The menu entries come from the bound item's ContextMenuItems collection, so each
                // row gets its own menu.
                contextMenu.Bind(ItemsControl.ItemsSourceProperty, new Binding("ContextMenuItems"));
                panel.ContextMenu = contextMenu;

                var icon = new Image
                {
                    Stretch = Stretch.None
                };
                // The markup extension is run in code with the caller's service provider so that
                // the relative asset path can be resolved. The result is cast to IImage for
                // Image.Source.
                icon.Source = (IImage)new SvgImageExtension("../../Assets/Communications.svg").ProvideValue(serviceProvider);
                icon.VerticalAlignment = VerticalAlignment.Center;
                icon.Margin = new Thickness(5, 0, 5, 0);
                panel.Children.Add(icon);

                var name = new TextBlock();
                name.Bind(TextBlock.TextProperty, new Binding("Name"));
                panel.Children.Add(name);

                return panel;
            }

            public static object BuildComponentItem(IServiceProvider serviceProvider)
            {
                var panel = new DockPanel
                {
                    Background = Brushes.Transparent
                };
                // Both classes follow the same flag, so an unavailable component matches either
                // the "UnavailableComponent" or the "Error" style selectors.
                panel.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
                panel.BindClass("Error", new Binding("IsUnavailable"), null);
                // The tooltip explaining the problem is enabled only while IsUnavailable is true.
                // For available components, hovering shows nothing.
                panel.Bind(ToolTip.ServiceEnabledProperty, new Binding("IsUnavailable"));
                // With pointer placement, an offset of -20 moves the tip 20 pixels above the
                // cursor.
                ToolTip.SetVerticalOffset(panel, -20);
                ToolTip.SetPlacement(panel, PlacementMode.Pointer);

                var contextMenu = new ContextMenu();
                contextMenu.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
                panel.ContextMenu = contextMenu;

                var tip = new StackPanel
                {
                    Orientation = Orientation.Vertical
                };
                ToolTip.SetTip(panel, tip);

                var tipTitle = new TextBlock
                {
                    FontWeight = FontWeight.Bold,
                    FontSize = 12,
                    TextWrapping = TextWrapping.Wrap
                };
                tipTitle.Bind(TextBlock.TextProperty, new Binding("ToolTipTitle"));
                tip.Children.Add(tipTitle);

                var tipDescription = new TextBlock
                {
                    Margin = new Thickness(0, 5, 0, 5),
                    TextWrapping = TextWrapping.Wrap
                };
                tipDescription.Bind(TextBlock.TextProperty, new Binding("ToolTipDescription"));
                tip.Children.Add(tipDescription);

                // Source is never set here, so the picture depends on the two classes bound below.
                var icon = new Image();
                icon.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
                // The "!" negates the bound value, so exactly one of the two classes is set at a
                // time.
                icon.BindClass("AvailableTaskManager", new Binding("!IsUnavailable"), null);
                icon.Stretch = Stretch.None;
                icon.VerticalAlignment = VerticalAlignment.Center;
                icon.Margin = new Thickness(5, 0, 5, 0);
                panel.Children.Add(icon);

                var name = new TextBlock();
                name.Bind(TextBlock.TextProperty, new Binding("Name"));
                panel.Children.Add(name);

                var signature = new TextBlock();
                // The signature is docked right, which keeps it at the row's far edge after the
                // icon and name.
                DockPanel.SetDock(signature, Avalonia.Controls.Dock.Right);
                signature.Bind(TextBlock.TextProperty, new Binding("Signature"));
                signature.VerticalAlignment = VerticalAlignment.Center;
                signature.Margin = new Thickness(10, 0, 15, 0);
                signature.Classes.Add("signatureTreeItemText");
                panel.Children.Add(signature);

                return panel;
            }
        }
    }
}
