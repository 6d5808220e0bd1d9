/*
 * Builds the tree row for a Modbus slave device node: an EditableBlock that shows the node's Name,
 * switches to a TextBox while editing, flags errors from NodeMessage and offers the node's
 * MenuItems as a context menu.
 */
using System;
using Alta.Themes.Controls;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Svg;
using BrariTix.Infrastructure.Adapters.Presenters;

namespace BrariTix.Infrastructure.Details.Views
{
	public partial class ProjectTreeView : UserControl
	{
		private Control CreateModbusSlaveDeviceItem()
		{
			// Finds the nearest UserControl ancestor, so the commit and cancel commands come from
			// the tree view's DataContext rather than the node's.
			var userControlAncestor = new RelativeSource(RelativeSourceMode.FindAncestor)
			{
				AncestorType = typeof(UserControl)
			};

			var block = new EditableBlock();

			block.Bind(EditableBlock.CommitChangesCommandProperty,
				new Binding("DataContext.CommitChangesCommand")
				{
					RelativeSource = userControlAncestor,
					FallbackValue = "?"
				});
			block.Bind(EditableBlock.CancelChangesCommandProperty,
				new Binding("DataContext.CancelChangesCommand")
				{
					RelativeSource = userControlAncestor,
					FallbackValue = "?"
				});
			// Passes the enclosing TreeViewItem's DataContext, the node itself, to the commit and
			// cancel commands.
			block.Bind(EditableBlock.CommandParameterProperty,
				new Binding("DataContext")
				{
					RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
					{
						AncestorType = typeof(TreeViewItem)
					}
				});
			block.Image = new SvgImage
			{
				Source = SvgSource.Load("avares://BrariTix.Infrastructure/Assets/ProjectTree_ModbusSlaveDevice.svg", null)
			};
			block.Bind(EditableBlock.ErrorMessageProperty, new Binding("NodeMessage.Message"));
			block.ErrorSeverity = ToolTipSeverity.Error;
			block.Bind(EditableBlock.DisplayTextProperty, new Binding("Name"));
			// TwoWay lets the block write its editing state back to the node's IsEditing.
			block.Bind(EditableBlock.IsEditingProperty, new Binding("IsEditing") { Mode = BindingMode.TwoWay });

			var editor = new TextBox();
			// The editor works on EditableName, while the display text and label show Name.
			editor.Bind(TextBox.TextProperty, new Binding("EditableName"));
			block.EditableControl = editor;

			var original = new StackPanel();
			original.Theme = this.FindResource("ControlWithTooltip") as ControlTheme;

			var border = new Border();
			// Adds the WavyUnderlineError class only while the node's message is not null or
			// empty.
			border.BindClass("WavyUnderlineError",
				new Binding("NodeMessage.Message") { Converter = StringConverters.IsNotNullOrEmpty },
				null);

			var nameText = new TextBlock();
			nameText.Bind(TextBlock.TextProperty, new Binding("Name"));
			border.Child = nameText;

			original.Children.Add(border);
			block.OriginalControl = original;

			var menu = new ContextMenu();
			// The UnavailableComponent class follows the node's IsUnavailable value.
			menu.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
			menu.Bind(ItemsControl.ItemsSourceProperty, new Binding("MenuItems"));
			block.ContextMenu = menu;

			return block;
		}
	}
}
