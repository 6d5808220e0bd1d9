/*
 * Builds in code the tree node control for a Modbus entry: an EditableBlock whose commit and
 * cancel commands come from the enclosing UserControl's data context, while its text, error,
 * editing state and menu bind to the node's own data context. The block gets a TextBox as its
 * editing control and a name panel with an error underline as its read-only control.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Alta.Themes.Controls;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Styling;
using Avalonia.Svg;
using Avalonia.VisualTree;
using BrariTix.Infrastructure.Adapters.Presenters;
using EditableBlock = Alta.Themes.Controls.EditableBlock;
using TreeView = Avalonia.Controls.TreeView;
using TreeViewItem = Avalonia.Controls.TreeViewItem;
using Vector = Avalonia.Vector;

namespace BrariTix.Infrastructure.Details.Views;

public partial class ProjectTreeView : UserControl
{
    private static RelativeSource AncestorOf(Type ancestorType)
    {
        // FindAncestor with only AncestorType set resolves to the nearest ancestor of that type
        // above the bound control.
        return new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = ancestorType };
    }

    private EditableBlock BuildModbusNodeBlock()
    {
        var block = new EditableBlock();

        block.Bind(EditableBlock.CommitChangesCommandProperty, new Binding("DataContext.CommitChangesCommand")
        {
            RelativeSource = AncestorOf(typeof(UserControl)),
            FallbackValue = "?"
        });
        block.Bind(EditableBlock.CancelChangesCommandProperty, new Binding("DataContext.CancelChangesCommand")
        {
            RelativeSource = AncestorOf(typeof(UserControl)),
            FallbackValue = "?"
        });
        // Passes the node object held by the surrounding TreeViewItem, so the shared commands know
        // which node to commit or cancel.
        block.Bind(EditableBlock.CommandParameterProperty, new Binding("DataContext")
        {
            RelativeSource = AncestorOf(typeof(TreeViewItem))
        });
        block.SetValue(EditableBlock.ImageProperty, new SvgImage
        {
            Source = SvgSource.Load("../../Assets/ProjectTree_Modbus.svg", ViewBaseUri)
        });
        block.Bind(EditableBlock.DisplayTextProperty, new Binding("DisplayName"));
        block.Bind(EditableBlock.ErrorMessageProperty, new Binding("NodeMessage.Message"));
        block.ErrorSeverity = ToolTipSeverity.Error;
        // TwoWay lets the block write IsEditing back when editing starts or ends, keeping the
        // node's flag in step.
        block.Bind(EditableBlock.IsEditingProperty, new Binding("IsEditing") { Mode = BindingMode.TwoWay });

        var editBox = new TextBox();
        // TextBox.Text binds TwoWay by default, so typing updates EditableName while DisplayName
        // and Name stay separate.
        editBox.Bind(TextBox.TextProperty, new Binding("EditableName"));
        block.EditableControl = editBox;

        var originalPanel = new StackPanel
        {
            Theme = this.FindResource("ControlWithTooltip") as ControlTheme
        };
        var errorBorder = new Border();
        // The converter turns the message into a bool, so the class is applied only when the
        // message is non-empty.
        errorBorder.BindClass("WavyUnderlineError", new Binding("NodeMessage.Message")
        {
            Converter = StringConverters.IsNotNullOrEmpty
        }, null);
        var nameText = new TextBlock();
        nameText.Bind(TextBlock.TextProperty, new Binding("Name"));
        errorBorder.Child = nameText;
        originalPanel.Children.Add(errorBorder);
        block.OriginalControl = originalPanel;

        var contextMenu = new ContextMenu();
        // The class is on while IsUnavailable is true, letting styles mark the menu of an
        // unavailable node.
        contextMenu.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
        contextMenu.Bind(ItemsControl.ItemsSourceProperty, new Binding("MenuItems"));
        block.ContextMenu = contextMenu;

        return block;
    }
}
