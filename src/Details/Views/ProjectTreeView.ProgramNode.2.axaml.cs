/*
 * Builds in code the EditableBlock that shows one project tree node. Its commit and cancel
 * commands come from the data context of the enclosing UserControl, and its command parameter from
 * the enclosing TreeViewItem. Its image, error styling, drag support, edit and read-only texts and
 * context menu bind to the node's own data context.
 */
using Alta.Themes.Controls;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Converters;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Xaml.Interactivity;
using BrariTix.Infrastructure.Adapters.Behaviors;
using BrariTix.Infrastructure.Adapters.Presenters;
using System;

namespace BrariTix.Infrastructure.Details.Views
{
    public partial class ProjectTreeView : UserControl
    {
        private EditableBlock CreateTreeItemBlock()
        {
            var block = new EditableBlock();

            // The command sits on the view's data context rather than on each node, so it is
            // looked up through the ancestor UserControl.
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
            // Passes the node of the surrounding TreeViewItem, so the shared commands know which
            // node to commit or cancel.
            block.Bind(EditableBlock.CommandParameterProperty, new Binding("DataContext")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(TreeViewItem) }
            });

            var imageConverter = (IValueConverter)this.FindResource("ProgramImageConverter");
            // "!!" turns Model.IsProgram into a boolean before the resource converter picks the
            // image.
            block.Bind(EditableBlock.ImageProperty, new Binding("!!Model.IsProgram") { Converter = imageConverter });

            // HasError drives both style classes and the tooltip, so error styling and the error
            // tooltip appear together.
            block.BindClass("UnavailableComponent", new Binding("HasError"), null);
            block.BindClass("Error", new Binding("HasError"), null);
            block.Bind(ToolTip.ServiceEnabledProperty, new Binding("HasError"));
            block.Bind(EditableBlock.DisplayTextProperty, new Binding("DisplayName"));
            block.IsEditing = false;
            block.Bind(EditableBlock.ErrorMessageProperty, new Binding("ErrorMessage"));

            var dragBehavior = new DragBehavior();
            // "!IsRoot" turns dragging off for the root node only.
            dragBehavior.Bind(StyledElementBehavior.IsEnabledProperty, new Binding("!IsRoot"));
            Interaction.GetBehaviors(block).Add(dragBehavior);

            // Edits go to EditableName, while the read-only view below shows Name.
            var editBox = new TextBox();
            editBox.Bind(TextBox.TextProperty, new Binding("EditableName"));
            block.EditableControl = editBox;

            var nameText = new TextBlock();
            nameText.Bind(TextBlock.TextProperty, new Binding("Name"));
            block.OriginalControl = nameText;

            // The menu gets the same error class and takes its items from the node.
            var contextMenu = new ContextMenu();
            contextMenu.BindClass("UnavailableComponent", new Binding("HasError"), null);
            contextMenu.Bind(ItemsControl.ItemsSourceProperty, new Binding("ContextMenuItems"));
            block.ContextMenu = contextMenu;

            return block;
        }
    }
}
