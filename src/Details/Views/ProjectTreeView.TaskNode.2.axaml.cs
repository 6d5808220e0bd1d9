/*
 * Builds, in code rather than markup, the tree-node control for a task: an EditableBlock that
 * swaps between a read-only view and a TextBox editor. Its rename commands come from the enclosing
 * view's data context, while the text, editing state, error state and menu bind to the node's own
 * data.
 */
global using Avalonia.Controls; 
using Alta.Themes.Controls;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Styling;
using Avalonia.Svg;

namespace BrariTix.Infrastructure.Details.Views;

/// <summary>
/// 项目树图
/// </summary>
public partial class ProjectTreeView : UserControl
{
    private Control BuildTaskNode()
    {
        var block = new EditableBlock();

        // Commit and cancel commands are looked up on the nearest UserControl ancestor's
        // DataContext, so one view-level command serves every node.
        block.Bind(EditableBlock.CommitChangesCommandProperty, new Binding("DataContext.CommitRenameCommand")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(UserControl) },
            FallbackValue = "?"
        });
        block.Bind(EditableBlock.CancelChangesCommandProperty, new Binding("DataContext.CancelRenameCommand")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(UserControl) },
            FallbackValue = "?"
        });
        // The parameter is the owning TreeViewItem's data item, which tells the shared commands
        // which node is being renamed.
        block.Bind(EditableBlock.CommandParameterProperty, new Binding("DataContext")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(TreeViewItem) }
        });

        // One IsUnavailable flag sets both style classes and turns the tooltip on.
        block.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
        block.BindClass("Error", new Binding("IsUnavailable"), null);
        block.Bind(ToolTip.ServiceEnabledProperty, new Binding("IsUnavailable"));

        block.Image = new SvgImage
        {
            Source = SvgSource.Load("avares://BrariTix.Infrastructure/Assets/ProjectTree_Task.svg", null)
        };

        block.Bind(EditableBlock.DisplayTextProperty, new Binding("DisplayName"));
        // TwoWay lets the block write the editing state back to the item.
        block.Bind(EditableBlock.IsEditingProperty, new Binding("IsEditing") { Mode = BindingMode.TwoWay });
        block.Bind(EditableBlock.ErrorMessageProperty, new Binding("ErrorMessage"));

        var editor = new TextBox();
        // The editor binds EditName, not Name, so the displayed Name stays unchanged while the
        // user types.
        editor.Bind(TextBox.TextProperty, new Binding("EditName"));
        block.EditableControl = editor;

        var panel = new StackPanel
        {
            Theme = this.FindResource("ControlWithTooltip") as ControlTheme
        };
        var border = new Border();
        // Adds the wavy underline only when ErrorMessage is non-null and non-empty.
        border.BindClass("WavyUnderlineError", new Binding("ErrorMessage") { Converter = StringConverters.IsNotNullOrEmpty }, null);
        var text = new TextBlock();
        text.Bind(TextBlock.TextProperty, new Binding("Name"));
        border.Child = text;
        panel.Children.Add(border);
        block.OriginalControl = panel;

        var menu = new ContextMenu();
        menu.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
        menu.Bind(ItemsControl.ItemsSourceProperty, new Binding("ContextMenuItems"));
        block.ContextMenu = menu;

        return block;
    }
}
