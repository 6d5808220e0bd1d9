/*
 * Builds the visual for one TCP server entry in the project tree. Its edit commands come from the
 * enclosing user control's data context, and its command parameter is the tree item's own data
 * context. Its text, error message and edit state bind to the item's view model. In read mode it
 * shows the name in a bordered text block; in edit mode it swaps in a text box.
 */
using System;
using Alta.Themes.Controls;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Svg;

namespace BrariTix.Infrastructure.Details.Views {
    public partial class ProjectTreeView : UserControl {
            private partial class XamlClosure_8 {
                public static object BuildTcpServerItem(IServiceProvider serviceProvider) {
                    var block = new EditableBlock();

                    // Commit and cancel are found by walking the logical tree up to the nearest
                    // UserControl, so one pair of commands serves every node; "?" is the fallback
                    // when that path doesn't resolve.
                    block.Bind(EditableBlock.CommitChangesCommandProperty, new Binding("DataContext.CommitChangesCommand") {
                        RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { Tree = TreeType.Logical, AncestorType = typeof(UserControl) },
                        FallbackValue = "?"
                    });
                    block.Bind(EditableBlock.CancelChangesCommandProperty, new Binding("DataContext.CancelChangesCommand") {
                        RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { Tree = TreeType.Logical, AncestorType = typeof(UserControl) },
                        FallbackValue = "?"
                    });
                    // The TreeViewItem's data context is passed as the parameter, telling the
                    // shared commands which node to act on.
                    block.Bind(EditableBlock.CommandParameterProperty, new Binding("DataContext") {
                        RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { Tree = TreeType.Logical, AncestorType = typeof(TreeViewItem) }
                    });

                    block.SetValue(EditableBlock.ImageProperty, new SvgImageExtension("../../Assets/ProjectTree_TcpServer.svg").ProvideValue(serviceProvider));

                    block.Bind(EditableBlock.DisplayTextProperty, new Binding("Name"));
                    block.Bind(EditableBlock.ErrorMessageProperty, new Binding("NodeMessage.Message"));
                    block.ErrorSeverity = ToolTipSeverity.Error;
                    // Two-way, so starting or ending an edit in the block is written back to the
                    // view model's IsEditing.
                    block.Bind(EditableBlock.IsEditingProperty, new Binding("IsEditing") { Mode = BindingMode.TwoWay });

                    var textBox = new TextBox();
                    block.EditableControl = textBox;
                    // The edit box binds to EditableName, a separate property from the Name shown
                    // in read mode.
                    textBox.Bind(TextBox.TextProperty, new Binding("EditableName"));

                    var panel = new StackPanel();
                    block.OriginalControl = panel;
                    panel.SetValue(StyledElement.ThemeProperty, new StaticResourceExtension("ControlWithTooltip").ProvideValue(serviceProvider));

                    var border = new Border();
                    panel.Children.Add(border);
                    // The WavyUnderlineError class is set only while NodeMessage.Message is
                    // non-empty; a null or empty message removes it.
                    border.BindClass("WavyUnderlineError", new Binding("NodeMessage.Message") { Converter = StringConverters.IsNotNullOrEmpty }, null);

                    var textBlock = new TextBlock();
                    border.Child = textBlock;
                    textBlock.Bind(TextBlock.TextProperty, new Binding("Name"));

                    var contextMenu = new ContextMenu();
                    block.ContextMenu = contextMenu;
                    // The UnavailableComponent class follows IsUnavailable on the item.
                    contextMenu.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
                    contextMenu.Bind(ItemsControl.ItemsSourceProperty, new Binding("MenuItems"));

                    return block;
                }
            }
    }
}
