/*
 * Builds the Modbus slave device's tree entry as an EditableBlock and returns it, fully bound.
 * Commit and cancel commands bind to the ProjectTreePresenter reached through the nearest
 * UserControl's DataContext, and the enclosing TreeViewItem's DataContext is the command
 * parameter. The other properties bind to the block's own data context: image, error text, display
 * text, editing flag, a TextBox editor, a StackPanel with an underlined label, and a context menu.
 * Each child runs BeginInit, PushParent, assignments and bindings, PopParent, then EndInit. The
 * local functions share the one context, and its ProvideTargetProperty is set around each
 * ProvideValue call and cleared afterwards.
 */
using System;
using System.ComponentModel;
using Alta.Themes.Controls;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Data.Core;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Svg;
using CompiledAvaloniaXaml;
using BrariTix.Infrastructure.Adapters.Presenters;

namespace BrariTix.Infrastructure.Details.Views;

/// <inheritdoc cref="UserControl" />
/// <summary>The <c>ProjectTree</c> view.</summary>
public partial class ProjectTreeView : UserControl
{
    private partial class XamlClosure_13
    {
        /// <summary>
        /// Every binding and markup value below is resolved through the single context created
        /// here, so the helper functions capture it rather than taking it as a parameter.
        /// </summary>
        public static object BuildModbusSlaveDeviceItem(IServiceProvider serviceProvider)
        {
            var context = CreateContext(serviceProvider);
            context.IntermediateRoot = new EditableBlock();
            object root = context.IntermediateRoot;
            ((ISupportInitialize)root).BeginInit();
            var block = (EditableBlock)root;
            // PushParent and PopParent calls must stay balanced; the final PopParent before the
            // root's EndInit removes this block again.
            context.PushParent(block);

            // If the ancestor, the cast or the property step cannot be resolved, the command
            // property receives the fallback "?" instead.
            BindTo(block, EditableBlock.CommitChangesCommandProperty, WithFallback(PresenterBinding(XamlIlHelpers.bwg())));
            BindTo(block, EditableBlock.CancelChangesCommandProperty, WithFallback(PresenterBinding(XamlIlHelpers.bwi())));

            // Reaches past the block's own data context to the TreeViewItem that hosts it, so the
            // commands get that item's data as their parameter.
            var commandParameter = ProvideBinding(
                new CompiledBindingExtension(new CompiledBindingPathBuilder()
                    .Ancestor(typeof(TreeViewItem), 0)
                    .Property(StyledElement.DataContextProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                    .Build()),
                EditableBlock.CommandParameterProperty);
            // This binding is applied through a dynamic setter rather than BindTo, so it is
            // produced with ProvideBinding directly.
            XamlDynamicSetters.cdt(block, commandParameter);

            // The SVG extension is given the target property only while ProvideValue runs,
            // matching the pattern in ProvideBinding.
            context.ProvideTargetProperty = EditableBlock.ImageProperty;
            object image = new SvgImageExtension("../../Assets/ProjectTree_ModbusSlaveDevice.svg").ProvideValue(context);
            context.ProvideTargetProperty = null;
            XamlDynamicSetters.cdv(block, image);

            // The error text reads bvf from the value at bvd; the same two-step path drives the
            // underline class further down.
            BindTo(block, EditableBlock.ErrorMessageProperty, PropertyBinding(XamlIlHelpers.bvd(), XamlIlHelpers.bvf()));
            // Severity is a fixed value, not bound, so every error on this entry is shown as an
            // error.
            block.ErrorSeverity = ToolTipSeverity.Error;
            BindTo(block, EditableBlock.DisplayTextProperty, PropertyBinding(XamlIlHelpers.bnp()));

            var isEditing = PropertyBinding(XamlIlHelpers.bzn());
            // TwoWay lets changes to the block's editing state be written back to the source, not
            // only read from it.
            isEditing.Mode = BindingMode.TwoWay;
            BindTo(block, EditableBlock.IsEditingProperty, isEditing);

            var editor = new TextBox();
            editor.BeginInit();
            block.EditableControl = editor;
            context.PushParent(editor);
            BindTo(editor, TextBox.TextProperty, PropertyBinding(XamlIlHelpers.bzq()));
            context.PopParent();
            editor.EndInit();

            var panel = new StackPanel();
            panel.BeginInit();
            block.OriginalControl = panel;
            context.PushParent(panel);
            context.ProvideTargetProperty = StyledElement.ThemeProperty;
            object theme = new StaticResourceExtension("ControlWithTooltip").ProvideValue(context);
            context.ProvideTargetProperty = null;
            XamlDynamicSetters.cdu(panel, theme);

            var border = new Border();
            border.BeginInit();
            panel.Children.Add(border);
            context.PushParent(border);
            var hasError = PropertyBinding(XamlIlHelpers.bvd(), XamlIlHelpers.bvf());
            // Turns the error text into a flag: null or "" leaves the class off, while a text such
            // as "Address missing" applies it.
            hasError.Converter = StringConverters.IsNotNullOrEmpty;
            StyledElementExtensions.BindClass(border, "WavyUnderlineError", ProvideBinding(hasError, "class:WavyUnderlineError"), null);

            var label = new TextBlock();
            label.BeginInit();
            border.Child = label;
            context.PushParent(label);
            BindTo(label, TextBlock.TextProperty, PropertyBinding(XamlIlHelpers.bvq()));
            context.PopParent();
            label.EndInit();

            context.PopParent();
            border.EndInit();
            context.PopParent();
            panel.EndInit();

            var menu = new ContextMenu();
            menu.BeginInit();
            block.ContextMenu = menu;
            context.PushParent(menu);
            // The menu carries the UnavailableComponent class while the value bound through bvi is
            // true.
            StyledElementExtensions.BindClass(menu, "UnavailableComponent",
                ProvideBinding(PropertyBinding(XamlIlHelpers.bvi()), "class:UnavailableComponent"), null);
            BindTo(menu, ItemsControl.ItemsSourceProperty, PropertyBinding(XamlIlHelpers.bzt()));
            context.PopParent();
            menu.EndInit();

            context.PopParent();
            ((ISupportInitialize)root).EndInit();
            return root;

            // Clearing the target property after ProvideValue keeps later extensions from seeing a
            // stale target.
            CompiledBinding ProvideBinding(CompiledBindingExtension extension, object targetProperty)
            {
                context.ProvideTargetProperty = targetProperty;
                CompiledBinding binding = extension.ProvideValue(context);
                context.ProvideTargetProperty = null;
                return binding;
            }

            void BindTo(AvaloniaObject target, AvaloniaProperty property, CompiledBindingExtension extension)
            {
                BindingBase binding = ProvideBinding(extension, property);
                target.Bind(property, binding);
            }

            // Changes the given extension in place and returns that same instance.
            static CompiledBindingExtension WithFallback(CompiledBindingExtension extension)
            {
                extension.FallbackValue = "?";
                return extension;
            }

            // Ancestor level 0 picks the nearest UserControl, whose DataContext must be a
            // ProjectTreePresenter for the final property to resolve.
            static CompiledBindingExtension PresenterBinding(IPropertyInfo property) =>
                new CompiledBindingExtension(new CompiledBindingPathBuilder()
                    .Ancestor(typeof(UserControl), 0)
                    .Property(StyledElement.DataContextProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                    .TypeCast<ProjectTreePresenter>()
                    .Property(property, PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                    .Build());

            // Chains the properties in the given order from the block's data context, so the call
            // with bvd and bvf reads bvf on the value of bvd.
            static CompiledBindingExtension PropertyBinding(params IPropertyInfo[] properties)
            {
                var builder = new CompiledBindingPathBuilder();
                foreach (var property in properties)
                    builder = builder.Property(property, PropertyInfoAccessorFactory.CreateInpcPropertyAccessor);
                return new CompiledBindingExtension(builder.Build());
            }
        }
    }
}
