/*
 * Builds, in code, the control that shows one project-tree node: an EditableBlock that switches
 * between a label and a text box for renaming. Most properties bind to the node's own view model.
 * The commit and cancel commands come from the enclosing UserControl's DataContext and receive the
 * node as their parameter. Node errors drive both a tooltip and a wavy-underline class, and
 * an unavailable flag marks the block and its context menu.
 */
using System;
using Alta.Themes.Controls;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Styling;
using Avalonia.Svg;

namespace BrariTix.Infrastructure.Details.Views
{
    public partial class ProjectTreeView : UserControl
    {
        /// <summary>
        /// Base for resolving relative asset paths: "../../Assets/Device.svg" resolved against it
        /// climbs out of Details/Views to the assembly root.
        /// </summary>
        private static readonly Uri ViewBaseUri = new Uri("avares://BrariTix.Infrastructure/Details/Views/ProjectTreeView.axaml");

        private Control BuildConfiguratorDeviceItem()
        {
            var block = new EditableBlock();

            // The commands live on the tree's view model, reached through the nearest ancestor
            // UserControl, so every node binds to the same commands.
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
            // The parameter is the enclosing TreeViewItem's DataContext, which tells the shared
            // commands which node to act on.
            block.Bind(EditableBlock.CommandParameterProperty, new Binding("DataContext")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(TreeViewItem) }
            });
            block.SetValue(EditableBlock.ImageProperty, new SvgImage { Source = SvgSource.Load("../../Assets/Device.svg", ViewBaseUri) });
            block.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
            // The tooltip is enabled only when the error message is non-null and non-empty.
            block.Bind(ToolTip.ServiceEnabledProperty, new Binding("NodeMessage.Message")
            {
                Converter = StringConverters.IsNotNullOrEmpty
            });
            block.Bind(EditableBlock.DisplayTextProperty, new Binding("Name"));
            block.Bind(EditableBlock.ErrorMessageProperty, new Binding("NodeMessage.Message"));
            block.ErrorSeverity = ToolTipSeverity.Error;
            // TwoWay lets the node start editing by setting IsEditing, and lets changes made by
            // the block flow back to the node.
            block.Bind(EditableBlock.IsEditingProperty, new Binding("IsEditing") { Mode = BindingMode.TwoWay });

            var editor = new TextBox();
            block.EditableControl = editor;
            // Typed text goes to EditableName while the label shows Name, so the text being
            // edited stays apart from the shown name.
            editor.Bind(TextBox.TextProperty, new Binding("EditableName"));

            var panel = new StackPanel();
            block.OriginalControl = panel;
            // The result is null if the resource is missing or is not a ControlTheme.
            panel.Theme = this.FindResource("ControlWithTooltip") as ControlTheme;
            var border = new Border();
            panel.Children.Add(border);
            border.BindClass("WavyUnderlineError", new Binding("NodeMessage.Message")
            {
                Converter = StringConverters.IsNotNullOrEmpty
            }, null);
            var label = new TextBlock();
            border.Child = label;
            label.Bind(TextBlock.TextProperty, new Binding("Name"));

            var menu = new ContextMenu();
            block.ContextMenu = menu;
            menu.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
            // Each node supplies its own menu items.
            menu.Bind(ItemsControl.ItemsSourceProperty, new Binding("MenuItems"));

            return block;
        }
    }
}
