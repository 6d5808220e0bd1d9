/*
 * Builds the control for one project-tree entry: an editable block whose read-only face is a
 * themed panel showing the item's name inside a border, and whose edit face is a text box bound to
 * the same name. The name, error message, editing flag, unavailable flag and menu items are read
 * from the item's own data context. The commit and cancel commands come from the presenter on the
 * nearest enclosing user control, and the enclosing tree item's data is passed as the command
 * parameter. Each control is built between BeginInit and EndInit and is pushed as the context's
 * parent while its bindings are made, so every push must keep a matching pop.
 */
using Alta.Themes.Controls;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Core;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Styling;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Avalonia.Svg;
using System;
using System.Collections;
using System.Collections.Generic;
using BrariTix.Infrastructure.Adapters.Views;
using BrariTix.Infrastructure.Adapters.Presenters;
using Avalonia.Markup.Xaml;

namespace BrariTix.Infrastructure.Details.Views
{
    public partial class ProjectTreeView : Avalonia.Controls.UserControl
    {
        private partial class XamlClosure_13
        {
            /// <summary>
            /// Each call returns a new, fully initialised editable block for the given service
            /// provider, typed as object.
            /// </summary>
            public static object
            BuildTcpServerItem(global::System.IServiceProvider serviceProvider)
            {
                // The context carries the parent stack and the target property that every
                // ProvideValue call below reads.
                var context = CreateContext(serviceProvider);
                var editableBlock = new Alta.Themes.Controls.EditableBlock();
                // Initialisation stays open until EndInit at the very end, after all child
                // controls and bindings are attached.
                editableBlock.BeginInit();
                // The block stays on the parent stack until the last PopParent, so each markup
                // extension below resolves against it.
                context.PushParent(editableBlock);
                // The path climbs to the first UserControl ancestor (level 0), reads its
                // DataContext and casts it to ProjectTreePresenter, so the tree must sit in a user
                // control whose data context is that presenter; the cancel command below uses the
                // same path.
                editableBlock.Bind(Alta.Themes.Controls.EditableBlock.CommitChangesCommandProperty, new Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(
                    new Avalonia.Data.CompiledBindingPathBuilder()
                           .Ancestor(typeof(Avalonia.Controls.UserControl), 0)
                           .Property(Avalonia.StyledElement.DataContextProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                           .TypeCast<BrariTix.Infrastructure.Adapters.Presenters.ProjectTreePresenter>()
                           .Property(new ClrPropertyInfo(nameof(BrariTix.Infrastructure.Adapters.Presenters.ProjectTreePresenter.CommitChangesCommand), static obj => ((BrariTix.Infrastructure.Adapters.Presenters.ProjectTreePresenter)obj).CommitChangesCommand, null, typeof(System.Windows.Input.ICommand)), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                           .Build())
                {
                    FallbackValue = "?"
                }.ProvideValue((System.IServiceProvider)context));
                editableBlock.Bind(Alta.Themes.Controls.EditableBlock.CancelChangesCommandProperty, new Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(
                    new Avalonia.Data.CompiledBindingPathBuilder()
                           .Ancestor(typeof(Avalonia.Controls.UserControl), 0)
                           .Property(Avalonia.StyledElement.DataContextProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                           .TypeCast<BrariTix.Infrastructure.Adapters.Presenters.ProjectTreePresenter>()
                           .Property(new ClrPropertyInfo(nameof(BrariTix.Infrastructure.Adapters.Presenters.ProjectTreePresenter.CancelChangesCommand), static obj => ((BrariTix.Infrastructure.Adapters.Presenters.ProjectTreePresenter)obj).CancelChangesCommand, null, typeof(System.Windows.Input.ICommand)), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                           .Build())
                {
                    FallbackValue = "?"
                }.ProvideValue((System.IServiceProvider)context));
                // The parameter is the DataContext of the nearest TreeViewItem, which is the entry
                // being renamed, so the shared presenter commands receive the specific item to act
                // on.
                editableBlock.Bind(Alta.Themes.Controls.EditableBlock.CommandParameterProperty, new Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(
                    new Avalonia.Data.CompiledBindingPathBuilder()
                           .Ancestor(typeof(Avalonia.Controls.TreeViewItem), 0)
                           .Property(Avalonia.StyledElement.DataContextProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                           .Build())
                {
                }.ProvideValue((System.IServiceProvider)context));
                // The target property is set only while the SVG extension provides its value, so
                // it knows which property it fills. It is cleared right after so later extensions
                // don't read a stale target.
                context.ProvideTargetProperty = Alta.Themes.Controls.EditableBlock.ImageProperty;
                editableBlock.SetValue(Alta.Themes.Controls.EditableBlock.ImageProperty, new Avalonia.Svg.SvgImageExtension("../../Assets/ProjectTree_TcpServer.svg").ProvideValue((System.IServiceProvider)context));
                context.ProvideTargetProperty = null;
                // Bindings with no ancestor step resolve against the block's own data context, and
                // their getters cast it to ItemData.
                editableBlock.Bind(Alta.Themes.Controls.EditableBlock.DisplayTextProperty, new Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new Avalonia.Data.CompiledBindingPathBuilder()
                           .Property(new ClrPropertyInfo(nameof(ItemData.Text), static obj => ((ItemData)obj).Text, null, typeof(string)), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                           .Build())
                {
                }.ProvideValue((System.IServiceProvider)context));
                // The severity is fixed, so any message bound below is shown as an error.
                editableBlock.ErrorSeverity             = Alta.Themes.Controls.ToolTipSeverity.Error;
                // This is a two-step path: first the item's ProcessAgentReloadData, then its
                // ErrorMessage. Both steps follow change notification, so replacing the reload
                // object or changing its message updates the block.
                editableBlock.Bind(Alta.Themes.Controls.EditableBlock.ErrorMessageProperty, new Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new Avalonia.Data.CompiledBindingPathBuilder()
                           .Property(new ClrPropertyInfo(nameof(ItemData.ProcessAgentReloadData), static obj => ((ItemData)obj).ProcessAgentReloadData, null, typeof(object)), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                           .Property(new ClrPropertyInfo(nameof(BrariTix.Infrastructure.Adapters.Presenters.ProcessAgentReloadData.ErrorMessage), static obj => ((BrariTix.Infrastructure.Adapters.Presenters.ProcessAgentReloadData)obj).ErrorMessage, null, typeof(string)), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                           .Build())
                {
                }.ProvideValue((System.IServiceProvider)context));
                // TwoWay lets a change of editing state on either side reach the other, and the
                // setter unboxes the value to bool.
                editableBlock.Bind(Alta.Themes.Controls.EditableBlock.IsEditingProperty, new Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new Avalonia.Data.CompiledBindingPathBuilder()
                           .Property(new ClrPropertyInfo("IsEditing", obj => ((ItemData)obj).IsEditing, (obj, value) => ((ItemData)obj).IsEditing = (bool)value, typeof(bool)), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                           .Build())
                {
                    Mode = global::Avalonia.Data.BindingMode.TwoWay
                }.ProvideValue((System.IServiceProvider)context));
                // The text box becomes the edit face before its own binding is made, and it is
                // parented on the context only while that binding is built.
                var textBox = new Avalonia.Controls.TextBox();
                textBox.BeginInit();
                editableBlock.EditableControl = textBox;
                {
                    context.PushParent(textBox);
                    // This is the only binding with a setter for Text, so typing writes the name
                    // straight into ItemData.Text. The read-only text block below shows the same
                    // property.
                    textBox.Bind(Avalonia.Controls.TextBox.TextProperty, new Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new Avalonia.Data.CompiledBindingPathBuilder()
                           .Property(new ClrPropertyInfo(nameof(ItemData.Text), static obj => ((ItemData)obj).Text, (obj, value) => ((ItemData)obj).Text = (string)value, typeof(string)), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                           .Build())
                    {
                    }.ProvideValue((System.IServiceProvider)context));

                    context.PopParent();
                }
                textBox.EndInit();
                // The stack panel is the read-only face that the block shows when it is not
                // editing.
                var stackPanel = new Avalonia.Controls.StackPanel();
                stackPanel.BeginInit();
                editableBlock.OriginalControl = stackPanel;
                {
                    context.PushParent(stackPanel);
                    var children = stackPanel.Children;

                    // The theme is looked up by the key ControlWithTooltip with the current
                    // context, so that resource must be reachable from where this control is
                    // built.
                    stackPanel.SetValue(StyledElement.ThemeProperty, new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("ControlWithTooltip")
                        .ProvideValue((System.IServiceProvider)context));

                    // The border is only a host for the error class; the name itself sits in its
                    // child.
                    var border = new Avalonia.Controls.Border();
                    border.BeginInit();
                    children.Add(border);
                    {
                        context.PushParent(border);
                        // The error class is switched on whenever the reload error message is
                        // non-empty. For example, a null or empty message leaves the border plain,
                        // while a message such as "timeout" turns the class on, and clearing the
                        // message turns it off again.
                        border.BindClass(
                        "WavyUnderlineError",
                        new Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(
                        new Avalonia.Data.CompiledBindingPathBuilder()
                         .Property(new ClrPropertyInfo(nameof(ItemData.ProcessAgentReloadData), static obj => ((ItemData)obj).ProcessAgentReloadData, null, typeof(object)), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                         .Property(new ClrPropertyInfo(nameof(BrariTix.Infrastructure.Adapters.Presenters.ProcessAgentReloadData.ErrorMessage), static obj => ((BrariTix.Infrastructure.Adapters.Presenters.ProcessAgentReloadData)obj).ErrorMessage, null, typeof(string)), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                         .Build())
                        {
                            Converter = StringConverters.IsNotNullOrEmpty,
                        }.ProvideValue((System.IServiceProvider)context), null);
                        // The text block shows the name as plain read-only text inside the border.
                        var textBlock = new Avalonia.Controls.TextBlock();
                        textBlock.BeginInit();
                        border.Child = textBlock;
                        {
                            context.PushParent(textBlock);
                            textBlock.Bind(Avalonia.Controls.TextBlock.TextProperty, new Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new Avalonia.Data.CompiledBindingPathBuilder()
                           .Property(new ClrPropertyInfo(nameof(ItemData.Text), static obj => ((ItemData)obj).Text, null, typeof(string)), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                           .Build())
                            {
                            }.ProvideValue((System.IServiceProvider)context));
                        
                            context.PopParent();
                        }
                        textBlock.EndInit();


                        // This pop is the border's, balancing its push above, before the border is
                        // closed with EndInit.
                        context.PopParent();
                    }
                    border.EndInit();

                    // This pop is the stack panel's; after it, the editable block is the context's
                    // parent again.
                    context.PopParent();
                }
                stackPanel.EndInit();
                // The menu is attached to the block itself, not to either face, so it belongs to
                // the entry whichever face is shown.
                var contextMenu = new Avalonia.Controls.ContextMenu();
                contextMenu.BeginInit();
                editableBlock.ContextMenu = contextMenu;
                {
                    context.PushParent(contextMenu);
                    // The UnavailableComponent class follows IsUnavailable only for styling; the
                    // menu still opens and lists its items when the flag is true.
                    contextMenu.BindClass(
                    "UnavailableComponent",
                    new Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(
                    new Avalonia.Data.CompiledBindingPathBuilder()
                     .Property(new ClrPropertyInfo(nameof(ItemData.IsUnavailable), static obj => ((ItemData)obj).IsUnavailable, null, typeof(bool)), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                     .Build())
                    {
                    }.ProvideValue((System.IServiceProvider)context), null);
                    // Menu entries come from the item's MenuItems, declared as IEnumerable, and
                    // the menu rebinds when that property raises change notification.
                    contextMenu.Bind(Avalonia.Controls.ItemsControl.ItemsSourceProperty, new Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new Avalonia.Data.CompiledBindingPathBuilder()
                           .Property(new ClrPropertyInfo(nameof(ItemData.MenuItems), static obj => ((ItemData)obj).MenuItems, null, typeof(IEnumerable)), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                           .Build())
                    {
                    }.ProvideValue((System.IServiceProvider)context));

                    context.PopParent();
                }
                contextMenu.EndInit();
                // This final pop balances the push of the block at the start and leaves the
                // context's stack as it was found.
                context.PopParent();
                // EndInit runs only after every face, class binding and the menu are attached, so
                // the block finishes initialising as a complete control.
                editableBlock.EndInit();
                return editableBlock;
            }
        }
    }
}
