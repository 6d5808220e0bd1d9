/*
 * Builds the tree node visuals in code: an editable block for each device and a row for the
 * library manager entry. Device blocks take their commit and cancel commands from the enclosing
 * UserControl's data context. They pass their own TreeViewItem's data context as the command
 * parameter. Name, error and menu items come from the node itself. Both builders need the service
 * provider so the SVG image extension can provide their icons.
 */
using System;
using Alta.Themes.Controls;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Svg;

namespace BrariTix.Infrastructure.Details.Views;

public partial class ProjectTreeView : UserControl {
	private static class NodeTemplates {
		/// <summary>
		/// Looks up the nearest UserControl ancestor and reads the property from its DataContext,
		/// so every node shares the view's commands; if the path cannot resolve, the fallback "?"
		/// is used.
		/// </summary>
		private static Binding PresenterBinding(string property) => new($"DataContext.{property}") {
			RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(UserControl) },
			FallbackValue = "?"
		};

		public static EditableBlock BuildDeviceBlock(IServiceProvider serviceProvider) {
			var block = new EditableBlock();

			block.Bind(EditableBlock.CommitChangesCommandProperty, PresenterBinding("CommitChangesCommand"));
			block.Bind(EditableBlock.CancelChangesCommandProperty, PresenterBinding("CancelChangesCommand"));
			// The TreeViewItem's data context is the node this block shows, so commit and cancel
			// know which device they act on.
			block.Bind(EditableBlock.CommandParameterProperty, new Binding("DataContext") {
				RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(TreeViewItem) }
			});
			block.SetValue(EditableBlock.ImageProperty,
				new SvgImageExtension("../../Assets/Device.svg").ProvideValue(serviceProvider));

			// Both classes and the tooltip follow the same flag, so an unavailable device is
			// styled and shows NodeMessage.Message as an error tooltip only while IsUnavailable is true.
			block.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
			block.BindClass("WithError", new Binding("IsUnavailable"), null);
			block.Bind(ToolTip.ServiceEnabledProperty, new Binding("IsUnavailable"));

			block.Bind(EditableBlock.DisplayTextProperty, new Binding("Name"));
			block.IsEditing = false;
			block.ErrorSeverity = ToolTipSeverity.Error;
			block.Bind(EditableBlock.ErrorMessageProperty, new Binding("NodeMessage.Message"));

			// The non-editing control shows DisplayName, while DisplayTextProperty binds Name, so
			// the two texts can differ.
			var originalText = new TextBlock();
			block.OriginalControl = originalText;
			originalText.Bind(TextBlock.TextProperty, new Binding("DisplayName"));

			var contextMenu = new ContextMenu();
			block.ContextMenu = contextMenu;
			contextMenu.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
			contextMenu.Bind(ItemsControl.ItemsSourceProperty, new Binding("MenuItems"));

			return block;
		}

		public static StackPanel BuildLibraryManagerItem(IServiceProvider serviceProvider) {
			// Zero alpha makes the background transparent yet still hit-testable, so
			// right-clicking anywhere on the row opens the context menu.
			var panel = new StackPanel {
				Orientation = Orientation.Horizontal,
				Background = new ImmutableSolidColorBrush(Colors.Transparent)
			};

			var contextMenu = new ContextMenu();
			panel.ContextMenu = contextMenu;
			contextMenu.Bind(ItemsControl.ItemsSourceProperty, new Binding("MenuItems"));

			var icon = new Image();
			panel.Children.Add(icon);
			icon.Width = 20;
			icon.Height = 20;
			// Stretch.None draws the SVG at its own size inside the 20 by 20 box rather than
			// scaling it.
			icon.Stretch = Stretch.None;
			icon.VerticalAlignment = VerticalAlignment.Center;
			icon.Margin = new Thickness(5, 0, 5, 0);
			icon.SetValue(Image.SourceProperty,
				new SvgImageExtension("../../Assets/ProjectTree_LibraryManager.svg").ProvideValue(serviceProvider));

			var title = new TextBlock();
			panel.Children.Add(title);
			title.Bind(TextBlock.TextProperty, new Binding("Name"));

			return panel;
		}
	}
}
