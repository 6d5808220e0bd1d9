/*
 * Supplies two code-built item templates of the project tree that bind by property name to each
 * entry's data context. Communication rows bind MenuItems and Name. Component rows bind Name and
 * Signature, and use IsUnavailable to set style classes and to turn on an error tooltip whose
 * header and text come from Status.
 */
using Alta.Themes.Controls;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using Avalonia.Svg;
using Avalonia.VisualTree;

namespace BrariTix.Infrastructure.Details.Views;

public partial class ProjectTreeView : UserControl
{
    #region Templates

    private static Control CreateCommunicationItem()
    {
        // A transparent background, unlike a null one, makes empty space in the row hit-testable,
        // so right-clicking anywhere on it still reaches the context menu.
        var panel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Background = Brushes.Transparent
        };

        var contextMenu = new ContextMenu();
        // The menu's entries come from the entry's MenuItems collection.
        contextMenu.Bind(ItemsControl.ItemsSourceProperty, new Binding("MenuItems"));
        panel.ContextMenu = contextMenu;

        var image = new Image
        {
            Stretch = Stretch.None,
            Width = 20d,
            Height = 20d,
            Source = new SvgImage
            {
                Source = SvgSource.Load("avares://BrariTix.Infrastructure/Assets/Communications.svg", null)
            },
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(5d, 0d, 5d, 0d)
        };
        panel.Children.Add(image);

        var name = new TextBlock();
        name.Bind(TextBlock.TextProperty, new Binding("Name"));
        panel.Children.Add(name);

        return panel;
    }

    private static Control CreateComponentItem()
    {
        var panel = new DockPanel
        {
            Background = Brushes.Transparent
        };
        panel.Classes.Add("ArrowToolTip");
        // One flag adds both classes at once, so styles keyed to either selector switch together.
        panel.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
        panel.BindClass("Error", new Binding("IsUnavailable"), null);
        // The tooltip service is on only while the component is unavailable, so available rows
        // never show the warning.
        panel.Bind(ToolTip.ServiceEnabledProperty, new Binding("IsUnavailable"));
        ToolTip.SetPlacement(panel, PlacementMode.RightEdgeAlignedTop);

        var contextMenu = new ContextMenu();
        contextMenu.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
        panel.ContextMenu = contextMenu;

        var toolTip = new ArrowToolTip
        {
            Severity = ToolTipSeverity.Error
        };
        toolTip.Bind(ArrowToolTip.TextProperty, new Binding("Status.Text"));
        toolTip.Bind(ArrowToolTip.HeaderTextProperty, new Binding("Status.Header"));
        ToolTip.SetTip(panel, toolTip);

        var image = new Image();
        image.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
        image.BindClass("AvailableTaskManager", new Binding("!IsUnavailable"), null);
        image.Width = 20d;
        image.Height = 20d;
        image.Stretch = Stretch.None;
        image.VerticalAlignment = VerticalAlignment.Center;
        image.Margin = new Thickness(5d, 0d, 5d, 0d);
        // Children without a Dock setting take the default left dock, so the image and the name
        // line up from the left edge.
        panel.Children.Add(image);

        var name = new TextBlock();
        name.Bind(TextBlock.TextProperty, new Binding("Name"));
        panel.Children.Add(name);

        var signature = new TextBlock();
        Avalonia.Controls.DockPanel.SetDock(signature, Avalonia.Controls.Dock.Right);
        signature.Bind(TextBlock.TextProperty, new Binding("Signature"));
        signature.VerticalAlignment = VerticalAlignment.Center;
        signature.Margin = new Thickness(10d, 0d, 15d, 0d);
        signature.Classes.Add("signatureTreeItemText");
        panel.Children.Add(signature);

        return panel;
    }

    #endregion
}
