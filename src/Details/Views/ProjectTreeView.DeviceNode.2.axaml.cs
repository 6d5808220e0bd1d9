/*
 * Builds, in code, the visual for one device row in the project tree and the context menu attached
 * to it. BuildDeviceTreeItem lays out a status icon, signature and name, all bound to the row's
 * data context, and attaches the menu from BuildDeviceContextMenu. Menu commands and enabled
 * states bind to the enclosing UserControl's DataContext through PresenterBinding, while
 * TreeItemBinding passes the row's own data as the command parameter. Converters come from this
 * control's resources by key, and icons load SVG assets relative to AssetsBaseUri.
 */
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Avalonia.Svg;
using AvaloniaEdit.Utils;
using BrariTix.Infrastructure.Adapters.Presenters;
using BrariTix.Infrastructure.Properties;
using System;

namespace BrariTix.Infrastructure.Details.Views;

public partial class ProjectTreeView : UserControl
{
	private static readonly Uri AssetsBaseUri = new("avares://BrariTix.Infrastructure/Details/Views/ProjectTreeView.axaml");

	private Control BuildDeviceTreeItem()
	{
		// A transparent brush, unlike a null background, makes the whole row width respond to the
		// pointer.
		var panel = new DockPanel
		{
			Background = new ImmutableSolidColorBrush(Colors.Transparent),
			Focusable = true,
			HorizontalAlignment = HorizontalAlignment.Stretch,
			LastChildFill = true
		};
		// The Error class is on exactly while ErrorMessage is non-empty.
		panel.BindClass("Error", new Binding("ErrorMessage") { Converter = StringConverters.IsNotNullOrEmpty }, null);
		// The tooltip follows the pointer and sits 20 pixels above it.
		ToolTip.SetVerticalOffset(panel, -20);
		ToolTip.SetPlacement(panel, PlacementMode.Pointer);
		// Without this, rows with no error would still pop up an empty tooltip.
		panel.Bind(ToolTip.ServiceEnabledProperty, new Binding("ErrorMessage") { Converter = StringConverters.IsNotNullOrEmpty });
		panel.ContextMenu = BuildDeviceContextMenu();

		var errorText = new TextBlock { TextWrapping = TextWrapping.Wrap };
		errorText.Bind(TextBlock.TextProperty, new Binding("ErrorMessage"));
		ToolTip.SetTip(panel, errorText);

		var statusImage = new Image
		{
			Width = 16,
			Height = 16,
			Stretch = Stretch.None,
			VerticalAlignment = VerticalAlignment.Center,
			Margin = new Thickness(5, 0, 5, 0)
		};
		// DockPanel docks children in the order they are added, so the icon and the signature must
		// be added before the name, which then fills the remaining width because LastChildFill is
		// set.
		DockPanel.SetDock(statusImage, Avalonia.Controls.Dock.Left);
		// The two classes are complementary; only AvailableDevice receives an image source, so the
		// icon gets no source from here while the device is unavailable.
		statusImage.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
		statusImage.BindClass("AvailableDevice", new Binding("!IsUnavailable"), null);
		// Added to the image's own Styles, so this setter applies only to this icon.
		var availableStyle = new Style(x => x.OfType<Image>().Class("AvailableDevice"));
		availableStyle.Setters.Add(new Setter(Image.SourceProperty,
			new Binding("ConnectionStatus") { Converter = FindConverter("ConnectionStatusToImageConverter") }));
		statusImage.Styles.Add(availableStyle);
		panel.Children.Add(statusImage);

		var signatureText = new TextBlock
		{
			VerticalAlignment = VerticalAlignment.Center,
			Margin = new Thickness(0, 0, 15, 0),
			TextTrimming = TextTrimming.WordEllipsis
		};
		DockPanel.SetDock(signatureText, Avalonia.Controls.Dock.Right);
		signatureText.Bind(TextBlock.TextProperty, new Binding("Signature"));
		signatureText.Classes.Add("signatureTreeItemText");
		panel.Children.Add(signatureText);

		var nameText = new TextBlock
		{
			HorizontalAlignment = HorizontalAlignment.Stretch,
			Margin = new Thickness(5, 0, 5, 0)
		};
		nameText.Bind(TextBlock.TextProperty, new Binding("Name"));
		panel.Children.Add(nameText);

		return panel;
	}

	private ContextMenu BuildDeviceContextMenu()
	{
		var menu = new ContextMenu();
		menu.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);

		var statusItem = new MenuItem();
		// ImageToStyleClassConverter receives ConnectionStatus with the status name as its
		// parameter, and its result switches each class on or off.
		statusItem.BindClass("WhenDeviceConnected", StatusClassBinding("Connected"), null);
		statusItem.BindClass("WhenDeviceDisconnected", StatusClassBinding("Disconnected"), null);
		statusItem.BindClass("WhenConnecting", StatusClassBinding("Connecting"), null);
		menu.Items.Add(statusItem);

		var settingsItem = new MenuItem
		{
			Header = Properties.Resources.DeviceConnectionSettings,
			Icon = CreateIcon("../../Assets/ConnectionSettings.svg")
		};
		// The command comes from the presenter, and its parameter is the device row's data, so the
		// presenter knows which device was clicked.
		settingsItem.Bind(MenuItem.CommandProperty, PresenterBinding("DataContext.ShowDeviceConnectionSettingsCommand"));
		settingsItem.Bind(MenuItem.CommandParameterProperty, TreeItemBinding());
		menu.Items.Add(settingsItem);

		menu.Items.Add(new Separator());

		var uploadItem = new MenuItem
		{
			Header = Properties.Resources.MainMenuUpload,
			Icon = CreateIcon("../../Assets/MainMenuUploadApplication.svg")
		};
		// The leading "!" negates the bound value, so the item is disabled while the device is
		// busy.
		uploadItem.Bind(InputElement.IsEnabledProperty, PresenterBinding("!DataContext.DeviceState.IsBusy"));
		menu.Items.Add(uploadItem);

		var downloadItem = new MenuItem
		{
			Header = Properties.Resources.MainMenuDownload,
			Icon = CreateIcon("../../Assets/MainMenuDownloadApplication.svg")
		};
		downloadItem.Bind(InputElement.IsEnabledProperty, PresenterBinding("!DataContext.DeviceState.IsBusy"));
		menu.Items.Add(downloadItem);

		menu.Items.Add(new Separator());

		var changeDeviceItem = new MenuItem
		{
			Header = Properties.Resources.ChangeDeviceMenuItem,
			Icon = CreateIcon("../../Assets/ChangeDevice.svg")
		};
		changeDeviceItem.Bind(InputElement.IsEnabledProperty, PresenterBinding("!DataContext.DeviceState.IsBusy"));
		menu.Items.Add(changeDeviceItem);

		menu.Items.Add(new Separator());

		var editItem = new MenuItem
		{
			InputGesture = KeyGesture.Parse("Enter"),
			Header = Properties.Resources.EditProjectComponentMenuItem
		};
		editItem.Bind(MenuItem.CommandProperty, PresenterBinding("DataContext.EditProjectComponentCommand"));
		editItem.Bind(MenuItem.CommandParameterProperty, TreeItemBinding());
		menu.Items.Add(editItem);

		var editRightItem = new MenuItem
		{
			InputGesture = KeyGesture.Parse("Ctrl + Enter"),
			IsEnabled = false,
			Header = Properties.Resources.EditRightProjectComponentMenuItem
		};
		editRightItem.Bind(MenuItem.CommandProperty, PresenterBinding("DataContext.EditProjectComponentCommand"));
		editRightItem.Bind(MenuItem.CommandParameterProperty, TreeItemBinding());
		menu.Items.Add(editRightItem);

		menu.Items.Add(new Separator());

		var renameItem = new MenuItem { InputGesture = KeyGesture.Parse("F2") };
		renameItem.Bind(InputElement.IsEnabledProperty, PresenterBinding("!DataContext.DeviceState.IsBusy"));
		renameItem.Header = Properties.Resources.RenameProjectComponentMenuItem;
		menu.Items.Add(renameItem);

		return menu;
	}

	/// <summary>
	/// Reuses the same ConnectionStatus path and converter, with only the status name as parameter
	/// differing.
	/// </summary>
	private Binding StatusClassBinding(string status) =>
		new("ConnectionStatus")
		{
			Converter = FindConverter("ImageToStyleClassConverter"),
			ConverterParameter = status
		};

	/// <summary>
	/// Looks the key up in this control's resources and then its ancestors' resources.
	/// </summary>
	private IValueConverter? FindConverter(string key) => (IValueConverter?)this.FindResource(key);

	/// <summary>
	/// Resolves the path against the nearest UserControl ancestor; FallbackValue supplies "?" when
	/// the path cannot be resolved.
	/// </summary>
	private static Binding PresenterBinding(string path) =>
		new(path)
		{
			RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(UserControl) },
			FallbackValue = "?"
		};

	/// <summary>
	/// Yields the data item of the nearest TreeViewItem, that is, the row the menu was opened on.
	/// </summary>
	private static Binding TreeItemBinding() =>
		new("DataContext")
		{
			RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(TreeViewItem) }
		};

	/// <summary>
	/// Stretch.None shows the SVG at its natural size instead of scaling it to the icon slot.
	/// </summary>
	private static Image CreateIcon(string path) =>
		new()
		{
			Source = new SvgImage { Source = SvgSource.Load(path, AssetsBaseUri) },
			Stretch = Stretch.None
		};
}
