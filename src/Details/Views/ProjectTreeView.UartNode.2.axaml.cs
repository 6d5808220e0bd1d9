/*
 * Builds the visual for one project tree entry: an EditableBlock that swaps between a TextBox
 * editor and a read-only name view, with a context menu. The commit and cancel commands come from
 * the ProjectTreePresenter on the nearest UserControl. Their parameter is the nearest
 * TreeViewItem's DataContext. The image, text, editing state, error texts and menu items all come
 * from the entry's own DataContext. The name's error message drives both the error tooltip text
 * and a wavy underline class on the name, so the two always show together.
 */
#pragma warning disable 1591

namespace BrariTix.Infrastructure.Details.Views
{
    using System;
    using Alta.Themes.Controls;
    using Avalonia;
    using Avalonia.Controls;
    using Avalonia.Data;
    using Avalonia.Data.Converters;
    using Avalonia.Markup.Xaml.MarkupExtensions;
    using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
    using Avalonia.Styling;
    using CompiledAvaloniaXaml;
    using BrariTix.Infrastructure.Adapters.Presenters;

    public partial class ProjectTreeView : UserControl
    {
        private partial class XamlClosure_13
        {
            /// <summary>
            /// Creates a new, separate control tree on every call. The provider is used only to
            /// look up the "UartImageConverter" and "ControlWithTooltip" static resources.
            /// </summary>
            public static object BuildUartItem(IServiceProvider serviceProvider)
            {
                var block = new EditableBlock();

                // The path climbs to the nearest UserControl, so the command belongs to the whole
                // view's presenter rather than to this entry. The TypeCast means a DataContext of
                // another type cannot resolve the path, and FallbackValue is used in that case.
                block.Bind(EditableBlock.CommitChangesCommandProperty, new CompiledBindingExtension(
                    new CompiledBindingPathBuilder()
                        .Ancestor(typeof(UserControl), 0)
                        .Property(StyledElement.DataContextProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                        .TypeCast<ProjectTreePresenter>()
                        .Property(XamlIlHelpers.bwg(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                        .Build()) { FallbackValue = "?" });

                // This uses the same ancestor path as the commit binding and differs only in its
                // last step, so a change to how the presenter is found must be made in both.
                block.Bind(EditableBlock.CancelChangesCommandProperty, new CompiledBindingExtension(
                    new CompiledBindingPathBuilder()
                        .Ancestor(typeof(UserControl), 0)
                        .Property(StyledElement.DataContextProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                        .TypeCast<ProjectTreePresenter>()
                        .Property(XamlIlHelpers.bwi(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                        .Build()) { FallbackValue = "?" });

                // The parameter is the enclosing TreeViewItem's DataContext, so commit and cancel
                // are told which entry is being renamed while the command itself lives on the
                // presenter.
                block.Bind(EditableBlock.CommandParameterProperty, new CompiledBindingExtension(
                    new CompiledBindingPathBuilder()
                        .Ancestor(typeof(TreeViewItem), 0)
                        .Property(StyledElement.DataContextProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                        .Build()));

                block.Bind(EditableBlock.ImageProperty, new CompiledBindingExtension(
                    new CompiledBindingPathBuilder()
                        .Property(XamlIlHelpers.bxa(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                        .Property(XamlIlHelpers.bzb(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                        .Build())
                {
                    // The converter is resolved once, when this block is built, and then applied
                    // to the value at the end of the two-step path.
                    Converter = (IValueConverter)new StaticResourceExtension("UartImageConverter").ProvideValue(serviceProvider)
                });

                block.Bind(EditableBlock.DisplayTextProperty, new CompiledBindingExtension(
                    new CompiledBindingPathBuilder()
                        .Property(XamlIlHelpers.bnp(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                        .Build()));

                // TwoWay lets the data start editing and also records when the block itself enters
                // or leaves editing.
                block.Bind(EditableBlock.IsEditingProperty, new CompiledBindingExtension(
                    new CompiledBindingPathBuilder()
                        .Property(XamlIlHelpers.bze(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                        .Build()) { Mode = BindingMode.TwoWay });

                // The bvd then bvf path is repeated in the underline class binding below. Both
                // must change together or the tooltip and the underline will disagree.
                block.Bind(EditableBlock.ErrorMessageProperty, new CompiledBindingExtension(
                    new CompiledBindingPathBuilder()
                        .Property(XamlIlHelpers.bvd(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                        .Property(XamlIlHelpers.bvf(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                        .Build()));

                // Both severities are fixed values rather than bindings, so every message shown
                // here is styled as an error.
                block.ErrorSeverity = ToolTipSeverity.Error;
                block.ImageErrorSeverity = ToolTipSeverity.Error;

                // These two image bindings share the first step bxa with the image binding, and
                // the message ends in the same bvf step as the name error.
                block.Bind(EditableBlock.ImageErrorMessageProperty, new CompiledBindingExtension(
                    new CompiledBindingPathBuilder()
                        .Property(XamlIlHelpers.bxa(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                        .Property(XamlIlHelpers.bvf(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                        .Build()));

                block.Bind(EditableBlock.ImageErrorTitleProperty, new CompiledBindingExtension(
                    new CompiledBindingPathBuilder()
                        .Property(XamlIlHelpers.bxa(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                        .Property(XamlIlHelpers.bvw(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                        .Build()));

                var editor = new TextBox();
                block.EditableControl = editor;
                // TextBox.Text binds two-way by default, so typed text is written to the bzh
                // property. That property is separate from the displayed bvq and the bnp
                // DisplayText.
                editor.Bind(TextBox.TextProperty, new CompiledBindingExtension(
                    new CompiledBindingPathBuilder()
                        .Property(XamlIlHelpers.bzh(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                        .Build()));

                var original = new StackPanel();
                block.OriginalControl = original;
                // The as cast leaves Theme null when the resource is not a ControlTheme, instead
                // of throwing.
                original.Theme = new StaticResourceExtension("ControlWithTooltip").ProvideValue(serviceProvider) as ControlTheme;

                var border = new Border();
                original.Children.Add(border);
                border.BindClass("WavyUnderlineError", new CompiledBindingExtension(
                    new CompiledBindingPathBuilder()
                        .Property(XamlIlHelpers.bvd(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                        .Property(XamlIlHelpers.bvf(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                        .Build())
                {
                    // IsNotNullOrEmpty turns the message into a flag: null or "" removes the
                    // class, and any non-empty message adds it.
                    Converter = StringConverters.IsNotNullOrEmpty
                }, null);

                var text = new TextBlock();
                border.Child = text;
                text.Bind(TextBlock.TextProperty, new CompiledBindingExtension(
                    new CompiledBindingPathBuilder()
                        .Property(XamlIlHelpers.bvq(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                        .Build()));

                var contextMenu = new ContextMenu();
                block.ContextMenu = contextMenu;
                // The class is added or removed according to the bool value at bvi.
                contextMenu.BindClass("UnavailableComponent", new CompiledBindingExtension(
                    new CompiledBindingPathBuilder()
                        .Property(XamlIlHelpers.bvi(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                        .Build()), null);
                // Menu items come from bzk on the entry, so each entry can offer its own commands.
                contextMenu.Bind(ItemsControl.ItemsSourceProperty, new CompiledBindingExtension(
                    new CompiledBindingPathBuilder()
                        .Property(XamlIlHelpers.bzk(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                        .Build()));

                // The block is returned with its editor, name view and context menu already
                // attached.
                return block;
            }
        }
    }
}
#pragma warning restore 1591
