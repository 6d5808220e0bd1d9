/*
 * Builds, in code, the control that draws each project tree item. It is an editable block whose
 * name, icon, error markers and context menu are bound to the item's view model, which is the tree
 * row's data context. The rename commit and cancel commands come from the enclosing user control's
 * data context, and the row's view model is passed as their parameter, so one pair of commands
 * serves every row. A static helper gets that view model back from a tree row. It throws on any
 * other control unless strict is false, in which case it returns null.
 */
using Alta.Themes.Controls;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Styling;
using BrariTix.Infrastructure.Adapters.Presenters;
using BrariTix.Infrastructure.Adapters.ViewModels;
using System;

namespace BrariTix.Infrastructure.Details.Views;

/// <summary>
/// Project tree view.
/// </summary>
public partial class ProjectTreeView : UserControl
{
	// Resolve tree item interface.
	internal static ViewModelBase? ResolveItem(StyledElement? control, bool strict = true) =>
		(control as TreeViewItem)?.DataContext is not ViewModelBase viewModel
			? (strict ? throw new ArgumentException("Invalid control.") : null)
			: viewModel;

	// Build the editable block showing a project tree item.
	Control BuildFunctionItem()
	{
		var block = new EditableBlock();
		block.Bind(EditableBlock.CommitChangesCommandProperty, new Binding("DataContext.CommitChangesCommand")
		{
			RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(UserControl) },
			FallbackValue = "?",
		});
		block.Bind(EditableBlock.CancelChangesCommandProperty, new Binding("DataContext.CancelChangesCommand")
		{
			RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(UserControl) },
			FallbackValue = "?",
		});
		// The TreeViewItem's data context tells the shared commands which item is being renamed.
		block.Bind(EditableBlock.CommandParameterProperty, new Binding("DataContext")
		{
			RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(TreeViewItem) },
		});
		// The icon is chosen from the icon message's type through a converter found in resources.
		block.Bind(EditableBlock.ImageProperty, new Binding("IconMessage.Type")
		{
			Converter = this.FindResource("FunctionImageConverter") as IValueConverter,
		});
		block.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
		// The tooltip service is enabled only while the item is unavailable, so available items
		// show no tooltip.
		block.Bind(ToolTip.ServiceEnabledProperty, new Binding("IsUnavailable"));
		block.Bind(EditableBlock.DisplayTextProperty, new Binding("DisplayName"));
		block.Bind(EditableBlock.ErrorMessageProperty, new Binding("NodeMessage.Message"));
		block.ErrorSeverity = ToolTipSeverity.Error;
		// Two-way, so that entering or leaving edit mode in the block writes back to IsEditing and
		// the item can also switch editing on or off.
		block.Bind(EditableBlock.IsEditingProperty, new Binding("IsEditing") { Mode = BindingMode.TwoWay });
		block.ImageErrorSeverity = ToolTipSeverity.Warning;
		block.Bind(EditableBlock.ImageErrorMessageProperty, new Binding("IconMessage.Message"));
		block.Bind(EditableBlock.ImageErrorTitleProperty, new Binding("IconMessage.Title"));

		// Editor shown while renaming.
		var textBox = new TextBox();
		block.EditableControl = textBox;
		// Typing goes into EditableName, kept apart from Name, which the read-only text shows.
		textBox.Bind(TextBox.TextProperty, new Binding("EditableName"));

		// Content shown while not renaming.
		var stackPanel = new StackPanel();
		block.OriginalControl = stackPanel;
		stackPanel.Theme = this.FindResource("ControlWithTooltip") as ControlTheme;
		var border = new Border();
		stackPanel.Children.Add(border);
		// The wavy underline class is set only while the validation message is non-empty.
		border.BindClass("WavyUnderlineError", new Binding("NodeMessage.Message") { Converter = StringConverters.IsNotNullOrEmpty }, null);
		var textBlock = new TextBlock();
		border.Child = textBlock;
		textBlock.Bind(TextBlock.TextProperty, new Binding("Name"));

		// Context menu of the item.
		var contextMenu = new ContextMenu();
		block.ContextMenu = contextMenu;
		contextMenu.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
		// Entries come from each item's own MenuItems.
		contextMenu.Bind(ItemsControl.ItemsSourceProperty, new Binding("MenuItems"));

		return block;
	}
}
