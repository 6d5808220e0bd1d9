/*
 * Builds, in code, the tree item control for a UART node. An EditableBlock shows the node's Name
 * in a bordered TextBlock and switches to a TextBox while the node's IsEditing is true. Commit and
 * cancel commands come from the presenter on the enclosing UserControl. The node shown by the
 * containing TreeViewItem is passed as the command parameter. Named resources are resolved through
 * the given service provider.
 */
using System;
using Alta.Themes.Controls;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Styling;
using BrariTix.Infrastructure.Adapters.Presenters;

namespace BrariTix.Infrastructure.Details.Views;

public partial class ProjectTreeView : UserControl
{
    /// <summary>
    /// The service provider must resolve "UartImageConverter" to an IValueConverter and
    /// "ControlWithTooltip" to a ControlTheme, because both results are cast directly.
    /// </summary>
    private static Control BuildUartItem(IServiceProvider serviceProvider)
    {
        var editableBlock = new EditableBlock();
        // The commands are looked up on the DataContext of the nearest ancestor UserControl, not
        // on the node itself.
        editableBlock.Bind(EditableBlock.CommitChangesCommandProperty, new Binding("DataContext." + nameof(ProjectTreePresenter.CommitChangesCommand))
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(UserControl) },
            FallbackValue = "?"
        });
        editableBlock.Bind(EditableBlock.CancelChangesCommandProperty, new Binding("DataContext." + nameof(ProjectTreePresenter.CancelChangesCommand))
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(UserControl) },
            FallbackValue = "?"
        });
        // The parameter is the node bound to the enclosing TreeViewItem, which tells the shared
        // commands which node to act on.
        editableBlock.Bind(EditableBlock.CommandParameterProperty, new Binding("DataContext")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(TreeViewItem) }
        });
        editableBlock.Bind(EditableBlock.ImageProperty, new Binding("IconMessage.Message")
        {
            Converter = (IValueConverter)new StaticResourceExtension("UartImageConverter").ProvideValue(serviceProvider)
        });
        editableBlock.Bind(EditableBlock.DisplayTextProperty, new Binding("Name"));
        // The binding is two-way so that edit-state changes made by the control flow back to the
        // node.
        editableBlock.Bind(EditableBlock.IsEditingProperty, new Binding("IsEditing")
        {
            Mode = BindingMode.TwoWay
        });
        editableBlock.Bind(EditableBlock.ErrorMessageProperty, new Binding("NodeMessage.Message"));
        editableBlock.ErrorSeverity = ToolTipSeverity.Error;
        editableBlock.ImageErrorSeverity = ToolTipSeverity.Error;
        editableBlock.Bind(EditableBlock.ImageErrorMessageProperty, new Binding("IconMessage.Message"));
        editableBlock.Bind(EditableBlock.ImageErrorTitleProperty, new Binding("IconMessage.Title"));

        var textBox = new TextBox();
        editableBlock.EditableControl = textBox;
        // Edits go to EditableName, which is separate from the Name shown in both display
        // bindings.
        textBox.Bind(TextBox.TextProperty, new Binding("EditableName"));

        var stackPanel = new StackPanel();
        editableBlock.OriginalControl = stackPanel;
        stackPanel.Theme = (ControlTheme)new StaticResourceExtension("ControlWithTooltip").ProvideValue(serviceProvider);

        var border = new Border();
        stackPanel.Children.Add(border);
        // The wavy-underline class is applied only while NodeMessage.Message is neither null nor
        // empty.
        border.BindClass("WavyUnderlineError", new Binding("NodeMessage.Message")
        {
            Converter = StringConverters.IsNotNullOrEmpty
        }, null);

        var textBlock = new TextBlock();
        border.Child = textBlock;
        textBlock.Bind(TextBlock.TextProperty, new Binding("Name"));

        var contextMenu = new ContextMenu();
        editableBlock.ContextMenu = contextMenu;
        // The menu gets the UnavailableComponent class while IsUnavailable is true.
        contextMenu.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
        contextMenu.Bind(ItemsControl.ItemsSourceProperty, new Binding("MenuItems"));

        return editableBlock;
    }
}
