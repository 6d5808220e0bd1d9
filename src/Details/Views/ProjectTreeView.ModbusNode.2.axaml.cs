/*
 * Builds and returns one tree node: an EditableBlock whose commit and cancel commands come from
 * the presenter of the enclosing UserControl and whose parameter is the item of the surrounding
 * TreeViewItem. Its display text, error, editing state, text box and context menu bind to that
 * same item. Three local helpers build every binding path.
 */
using System;
using Alta.Themes.Controls;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Data.Core;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Svg;
using BrariTix.Infrastructure.Adapters.Presenters;

namespace BrariTix.Infrastructure.Details.Views {
    public partial class ProjectTreeView : UserControl {
        private partial class XamlClosure_13 {
            public static object BuildModbusItem(IServiceProvider serviceProvider) {
                var editableBlock = new EditableBlock();

                editableBlock.Bind(EditableBlock.CommitChangesCommandProperty, PresenterCommand(CompiledAvaloniaXaml.XamlIlHelpers.bwg()));
                editableBlock.Bind(EditableBlock.CancelChangesCommandProperty, PresenterCommand(CompiledAvaloniaXaml.XamlIlHelpers.bwi()));
                // Level 0 selects the nearest TreeViewItem ancestor, so commit and cancel receive
                // that node's item rather than the presenter.
                editableBlock.Bind(EditableBlock.CommandParameterProperty, new CompiledBindingExtension(AncestorDataContext(typeof(TreeViewItem)).Build()));
                editableBlock.SetValue(EditableBlock.ImageProperty, new SvgImageExtension("../../Assets/ProjectTree_Modbus.svg").ProvideValue(serviceProvider));
                editableBlock.Bind(EditableBlock.DisplayTextProperty, ItemBinding(CompiledAvaloniaXaml.XamlIlHelpers.bnp()));
                // The two-step path reads the first property on the item, then the second on its
                // result; the underline class below reuses this path.
                editableBlock.Bind(EditableBlock.ErrorMessageProperty, ItemBinding(CompiledAvaloniaXaml.XamlIlHelpers.bvd(), CompiledAvaloniaXaml.XamlIlHelpers.bvf()));
                editableBlock.ErrorSeverity = ToolTipSeverity.Error;
                var isEditingBinding = ItemBinding(CompiledAvaloniaXaml.XamlIlHelpers.byk());
                // Two-way binding writes editing changes made inside the block back to the item
                // instead of only reading them.
                isEditingBinding.Mode = BindingMode.TwoWay;
                editableBlock.Bind(EditableBlock.IsEditingProperty, isEditingBinding);

                var textBox = new TextBox();
                editableBlock.EditableControl = textBox;
                textBox.Bind(TextBox.TextProperty, ItemBinding(CompiledAvaloniaXaml.XamlIlHelpers.byn()));

                var stackPanel = new StackPanel();
                editableBlock.OriginalControl = stackPanel;
                stackPanel.SetValue(StyledElement.ThemeProperty, new StaticResourceExtension("ControlWithTooltip").ProvideValue(serviceProvider));

                var border = new Border();
                stackPanel.Children.Add(border);
                var errorClassBinding = ItemBinding(CompiledAvaloniaXaml.XamlIlHelpers.bvd(), CompiledAvaloniaXaml.XamlIlHelpers.bvf());
                // The converter turns the message into a flag: null or "" leaves the border
                // without the underline class, and any other text adds it.
                errorClassBinding.Converter = StringConverters.IsNotNullOrEmpty;
                border.BindClass("WavyUnderlineError", errorClassBinding, null);

                var textBlock = new TextBlock();
                border.Child = textBlock;
                textBlock.Bind(TextBlock.TextProperty, ItemBinding(CompiledAvaloniaXaml.XamlIlHelpers.bvq()));

                var contextMenu = new ContextMenu();
                editableBlock.ContextMenu = contextMenu;
                // The menu gets this class while the bound item property is true, and its entries
                // come from a separate item property.
                contextMenu.BindClass("UnavailableComponent", ItemBinding(CompiledAvaloniaXaml.XamlIlHelpers.bvi()), null);
                contextMenu.Bind(ItemsControl.ItemsSourceProperty, ItemBinding(CompiledAvaloniaXaml.XamlIlHelpers.byq()));

                return editableBlock;

                // Builds a path to the DataContext of the nearest ancestor of the given type, read
                // through the Avalonia property accessor because DataContext is a styled property.
                static CompiledBindingPathBuilder AncestorDataContext(Type ancestorType) =>
                    new CompiledBindingPathBuilder()
                        .Ancestor(ancestorType, 0)
                        .Property(StyledElement.DataContextProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor);

                // Extends that path with a cast to ProjectTreePresenter and one of its properties,
                // read as change-notifying so that a replaced command is picked up.
                static CompiledBindingExtension PresenterCommand(IPropertyInfo command) =>
                    new CompiledBindingExtension(AncestorDataContext(typeof(UserControl))
                        .TypeCast<ProjectTreePresenter>()
                        .Property(command, PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                        .Build()) {
                        FallbackValue = "?"
                    };

                // Chains the given properties in order from the block's own DataContext, reading
                // each with the INPC accessor, so two properties give item.First.Second.
                static CompiledBindingExtension ItemBinding(params IPropertyInfo[] path) {
                    var builder = new CompiledBindingPathBuilder();
                    foreach (var property in path)
                        builder = builder.Property(property, PropertyInfoAccessorFactory.CreateInpcPropertyAccessor);
                    return new CompiledBindingExtension(builder.Build());
                }
            }
        }
    }
}
