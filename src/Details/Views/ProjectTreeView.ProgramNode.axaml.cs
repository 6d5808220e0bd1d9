/*
 * Builds, in code, the visual for one project tree entry: an EditableBlock that shows a bordered
 * text block normally and a text box while editing. Paths without a RelativeSource resolve against
 * the entry's own data context. The commit and cancel commands come from the enclosing
 * UserControl's data context and receive the tree item's data as their parameter.
 */
using Alta.Themes.Controls;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Styling;
using Avalonia.Xaml.Interactivity;
using BrariTix.Infrastructure.Adapters.Behaviors;

namespace BrariTix.Infrastructure.Details.Views;

public partial class ProjectTreeView : UserControl
{
    private EditableBlock BuildProgramItem()
    {
        var editableBlock = new EditableBlock();

        // Walks up to the nearest UserControl ancestor, so the commands are found on the view's
        // model rather than on the entry.
        editableBlock.Bind(EditableBlock.CommitChangesCommandProperty, new Binding("DataContext.CommitChangesCommand")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(UserControl) },
            FallbackValue = "?"
        });
        editableBlock.Bind(EditableBlock.CancelChangesCommandProperty, new Binding("DataContext.CancelChangesCommand")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(UserControl) },
            FallbackValue = "?"
        });
        // The TreeViewItem's data is the entry itself, which tells the shared commands which entry
        // to commit or cancel.
        editableBlock.Bind(EditableBlock.CommandParameterProperty, new Binding("DataContext")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(TreeViewItem) }
        });

        editableBlock.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
        editableBlock.BindClass("WithError", new Binding("IsUnavailable"), null);
        editableBlock.Bind(ToolTip.ServiceEnabledProperty, new Binding("IsUnavailable"));

        editableBlock.Bind(EditableBlock.DisplayTextProperty, new Binding("Name"));
        // This binding is two-way, so the block entering or leaving edit mode writes back into
        // IsEditing, and setting it from the model starts an edit.
        editableBlock.Bind(EditableBlock.IsEditingProperty, new Binding("IsEditing") { Mode = BindingMode.TwoWay });
        editableBlock.Bind(EditableBlock.ErrorMessageProperty, new Binding("NodeMessage.Message"));

        editableBlock.ErrorSeverity = ToolTipSeverity.Error;
        editableBlock.ImageErrorSeverity = ToolTipSeverity.Warning;

        editableBlock.Bind(EditableBlock.ImageErrorMessageProperty, new Binding("IconMessage.Message"));
        editableBlock.Bind(EditableBlock.ImageErrorTitleProperty, new Binding("IconMessage.Title"));
        // The converter gets the entry's IsLinkedToTask and a flag that is true only when the IconMessage
        // error message is non-empty. For example, a message of "" gives false. If the resource is
        // missing, the `as` cast leaves the converter null.
        editableBlock.Bind(EditableBlock.ImageProperty, new MultiBinding
        {
            Converter = this.FindResource("ProgramImageConverter") as IMultiValueConverter,
            Bindings =
            {
                new Binding("IsLinkedToTask"),
                new Binding("IconMessage.Message") { Converter = StringConverters.IsNotNullOrEmpty }
            }
        });

        var dragBehavior = new DragBehavior();
        // The "!" path negates IsEditing, so dragging is off while the name is being edited.
        dragBehavior.Bind(StyledElementBehavior.IsEnabledProperty, new Binding("!IsEditing"));
        Interaction.GetBehaviors(editableBlock).Add(dragBehavior);

        var textBox = new TextBox();
        editableBlock.EditableControl = textBox;
        textBox.Bind(TextBox.TextProperty, new Binding("EditableName"));

        var stackPanel = new StackPanel();
        editableBlock.OriginalControl = stackPanel;
        stackPanel.Theme = this.FindResource("ControlWithTooltip") as ControlTheme;

        var border = new Border();
        stackPanel.Children.Add(border);
        // Adds the wavy underline only while name validation reports a non-empty message.
        border.BindClass("WavyUnderlineError", new Binding("NodeMessage.Message") { Converter = StringConverters.IsNotNullOrEmpty }, null);

        var textBlock = new TextBlock();
        border.Child = textBlock;
        textBlock.Bind(TextBlock.TextProperty, new Binding("Name"));

        var contextMenu = new ContextMenu();
        editableBlock.ContextMenu = contextMenu;
        contextMenu.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
        // Each entry supplies its own menu items, so the menu differs per entry.
        contextMenu.Bind(ItemsControl.ItemsSourceProperty, new Binding("MenuItems"));

        return editableBlock;
    }
}
