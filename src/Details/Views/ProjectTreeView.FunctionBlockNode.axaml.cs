/*
 * Builds in code the visual for one project tree item: an EditableBlock whose data bindings
 * resolve against the tree node, apart from the rename commands, which come from the enclosing
 * UserControl's DataContext. In display mode a StackPanel shows the caption inside a Border that
 * gets an error class. In edit mode a TextBox edits the node's EditableName. IsUnavailable drives a
 * style class, tooltip enablement and the context menu's class.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using System;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Alta.Themes.Controls;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Styling;

namespace BrariTix.Infrastructure.Details.Views;

public partial class ProjectTreeView : UserControl
{
    private Control BuildFunctionBlockItem()
    {
        var block = new EditableBlock();

        // The item's own DataContext is the tree node, so the commands are looked up on the
        // nearest UserControl's DataContext.
        block.Bind(EditableBlock.CommitChangesCommandProperty, new Binding("DataContext.CommitChangesCommand")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(UserControl) },
            FallbackValue = "?"
        });
        block.Bind(EditableBlock.CancelChangesCommandProperty, new Binding("DataContext.CancelChangesCommand")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(UserControl) },
            FallbackValue = "?"
        });
        // The parameter is the TreeViewItem's DataContext, so the command receives the node being
        // renamed.
        block.Bind(EditableBlock.CommandParameterProperty, new Binding("DataContext")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(TreeViewItem) }
        });
        // If the resource is missing or is not an IValueConverter, `as` yields null and the
        // binding runs with no converter.
        block.Bind(EditableBlock.ImageProperty, new Binding("IconMessage.Type")
        {
            Converter = this.FindResource("FunctionBlockImageConverter") as IValueConverter
        });
        block.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
        // The tooltip service is enabled only while IsUnavailable is true.
        block.Bind(ToolTip.ServiceEnabledProperty, new Binding("IsUnavailable"));
        block.Bind(EditableBlock.DisplayTextProperty, new Binding("Name"));
        block.Bind(EditableBlock.ErrorMessageProperty, new Binding("NodeMessage.Message"));
        block.ErrorSeverity = ToolTipSeverity.Error;
        // TwoWay lets the block write the end of editing back to the node.
        block.Bind(EditableBlock.IsEditingProperty, new Binding("IsEditing") { Mode = BindingMode.TwoWay });
        block.ImageErrorSeverity = ToolTipSeverity.Warning;
        block.Bind(EditableBlock.ImageErrorMessageProperty, new Binding("IconMessage.Message"));
        block.Bind(EditableBlock.ImageErrorTitleProperty, new Binding("IconMessage.Title"));

        var editor = new TextBox();
        block.EditableControl = editor;
        editor.Bind(TextBox.TextProperty, new Binding("EditableName"));

        var original = new StackPanel();
        block.OriginalControl = original;
        original.Theme = this.FindResource("ControlWithTooltip") as ControlTheme;

        var underline = new Border();
        original.Children.Add(underline);
        // The class is applied only when NodeMessage.Message is neither null nor empty.
        underline.BindClass("WavyUnderlineError", new Binding("NodeMessage.Message")
        {
            Converter = StringConverters.IsNotNullOrEmpty
        }, null);

        var caption = new TextBlock();
        underline.Child = caption;
        caption.Bind(TextBlock.TextProperty, new Binding("Name"));

        var menu = new ContextMenu();
        block.ContextMenu = menu;
        // The menu carries the same class so that styles can tell unavailable items apart.
        menu.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
        menu.Bind(ItemsControl.ItemsSourceProperty, new Binding("MenuItems"));

        return block;
    }
}
