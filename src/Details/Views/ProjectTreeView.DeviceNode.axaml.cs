/*
 * Builds, in code, one device row of the project tree: a dock panel with a status image, the name,
 * an underlined description (the device's model) and a context menu. Every binding reads the row's own data context
 * except the menu commands, which climb the logical tree to the enclosing user control's data
 * context. One value, NodeMessage.Message, drives the row class, the underline class and whether the
 * tooltip shows. The FindResource calls need this control's resources to hold the two named
 * converters.
 */
using System.Linq;
using Alta.Themes.Controls;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Avalonia.Svg;
using BrariTix.Infrastructure.Adapters.Presenters;

namespace BrariTix.Infrastructure.Details.Views;

public partial class ProjectTreeView : UserControl
{
    // Tree item of a device: connection state icon, name and error text with a tooltip.
    private Control CreateDeviceItem()
    {
        var panel = new DockPanel
        {
            Background = new ImmutableSolidColorBrush(Colors.Transparent),
            Focusable = true,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            LastChildFill = true
        };
        // The row gets the WithError class only while NodeMessage.Message is a non-empty string, so a
        // null or empty message leaves it off.
        panel.BindClass("WithError", HasErrorBinding(), null);
        panel.ContextMenu = CreateDeviceContextMenu();

        // Order matters with LastChildFill. The image docks left and the name docks right. The
        // error border is added last, so it fills the width left between them.
        panel.Children.Add(CreateStatusImage());
        panel.Children.Add(CreateNameText());
        panel.Children.Add(CreateErrorBorder());

        return panel;
    }

    private ContextMenu CreateDeviceContextMenu()
    {
        var menu = new ContextMenu();
        menu.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);

        var connectionItem = new MenuItem();
        // BindClass sets each class while its binding yields true. The converter gets the
        // ConnectionStatus value with the status word as its parameter, so the three classes share
        // one source.
        connectionItem.BindClass("WhenDeviceConnected", ConnectionStatusClassBinding("Connected"), null);
        connectionItem.BindClass("WhenDeviceDisconnected", ConnectionStatusClassBinding("Disconnected"), null);
        connectionItem.BindClass("WhenConnecting", ConnectionStatusClassBinding("Connecting"), null);
        menu.Items.Add(connectionItem);

        var settingsItem = new MenuItem
        {
            Header = Properties.Resources.DeviceConnectionSettings,
            Icon = new Image
            {
                Source = new SvgImage
                {
                    Source = SvgSource.Load("avares://BrariTix.Infrastructure/Assets/ConnectionSettings.svg", null)
                },
                Stretch = Stretch.None
            }
        };
        // The command comes from the presenter. The parameter is the tree item's data context,
        // which tells the command which device the menu was opened on.
        settingsItem.Bind(MenuItem.CommandProperty, PresenterCommandBinding("EditDeviceConnectionSettingsCommand"));
        settingsItem.Bind(MenuItem.CommandParameterProperty, TreeItemContextBinding());
        menu.Items.Add(settingsItem);

        menu.Items.Add(new Separator());

        // The Enter gesture is only a hint in the menu: the tree item runs its edit command on Enter.
        var editItem = new MenuItem
        {
            InputGesture = KeyGesture.Parse("Enter"),
            Header = Properties.Resources.EditProjectComponentMenuItem
        };
        editItem.Bind(MenuItem.CommandProperty, PresenterCommandBinding("EditProjectComponentCommand"));
        editItem.Bind(MenuItem.CommandParameterProperty, TreeItemContextBinding());
        menu.Items.Add(editItem);

        return menu;
    }

    private Image CreateStatusImage()
    {
        var image = new Image
        {
            Width = 20d,
            Height = 20d,
            Stretch = Stretch.None,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(5d, 0d, 5d, 0d)
        };
        DockPanel.SetDock(image, Avalonia.Controls.Dock.Left);
        // The two bindings are exact opposites, so one of these classes always applies and never
        // both.
        image.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
        image.BindClass("AvailableDevice", new Binding("!IsUnavailable"), null);

        // The source setter lives in a style local to this image. Only an image with the
        // AvailableDevice class gets the converted status icon. An unavailable one gets no source
        // from this style.
        var availableStyle = new Style(x => x.OfType<Image>().Class("AvailableDevice"));
        availableStyle.Setters.Add(new Setter(Image.SourceProperty, new Binding("ConnectionStatus")
        {
            Converter = (IValueConverter)this.FindResource("ConnectionStatusToImageConverter")
        }));
        image.Styles.Add(availableStyle);

        return image;
    }

    private static TextBlock CreateNameText()
    {
        var text = new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0d, 0d, 15d, 0d),
            TextTrimming = TextTrimming.WordEllipsis
        };
        // Docked to the right edge, so the description border fills the space between the icon and
        // the name. The name is cut with a word ellipsis when it runs out of room.
        DockPanel.SetDock(text, Avalonia.Controls.Dock.Right);
        text.Bind(TextBlock.TextProperty, new Binding("Name"));
        text.Classes.Add("signatureTreeItemText");
        return text;
    }

    private static Border CreateErrorBorder()
    {
        var border = new Border
        {
            Margin = new Thickness(5d, 0d, 5d, 0d)
        };
        border.Classes.Add("ArrowToolTip");
        // This is the same test as the row's. A non-empty message adds the underline and turns the
        // tooltip service on, so a device without an error shows no tooltip.
        border.BindClass("WavyUnderlineError", HasErrorBinding(), null);

        // The tooltip is placed at the border's right edge, aligned to its bottom, then shifted 10
        // up and 10 right.
        ToolTip.SetPlacement(border, PlacementMode.RightEdgeAlignedBottom);
        ToolTip.SetVerticalOffset(border, -10d);
        ToolTip.SetHorizontalOffset(border, 10d);
        border.Bind(ToolTip.ServiceEnabledProperty, HasErrorBinding());

        var tip = new ArrowToolTip
        {
            Severity = ToolTipSeverity.Error
        };
        tip.Bind(ArrowToolTip.TextProperty, new Binding("NodeMessage.Message"));
        ToolTip.SetTip(border, tip);

        var text = new TextBlock
        {
            HorizontalAlignment = HorizontalAlignment.Stretch
        };
        text.Bind(TextBlock.TextProperty, new Binding("DisplayName"));
        border.Child = text;

        return border;
    }

    /// <summary>
    /// Returns a new binding on each call for each of its three targets. It yields true only for a
    /// non-empty message, for example "" gives false.
    /// </summary>
    private static Binding HasErrorBinding() => new Binding("NodeMessage.Message")
    {
        Converter = StringConverters.IsNotNullOrEmpty
    };

    /// <summary>
    /// This is an instance method because FindResource searches from this control.
    /// </summary>
    private Binding ConnectionStatusClassBinding(string status) => new Binding("ConnectionStatus")
    {
        Converter = (IValueConverter)this.FindResource("ImageToStyleClassConverter"),
        ConverterParameter = status
    };

    // The command is taken from the ProjectTreePresenter that is the view's data context.
    private static Binding PresenterCommandBinding(string commandName) => new Binding("DataContext." + commandName)
    {
        RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
        {
            AncestorType = typeof(UserControl),
            Tree = TreeType.Logical
        },
        FallbackValue = "?"
    };

    /// <summary>
    /// Finds the nearest TreeViewItem in the logical tree and passes its DataContext, the device
    /// item the menu was opened on.
    /// </summary>
    private static Binding TreeItemContextBinding() => new Binding("DataContext")
    {
        RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
        {
            AncestorType = typeof(TreeViewItem),
            Tree = TreeType.Logical
        }
    };
}
