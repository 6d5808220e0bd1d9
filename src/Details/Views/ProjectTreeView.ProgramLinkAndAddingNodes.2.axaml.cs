/*
 * Builds two tree-item visuals in code, each as a fresh element tree per call: a horizontal panel
 * for a program link, and an EditableBlock for a node that is being added. Both methods follow the
 * same pattern. They create a context from the service provider, store the root as
 * IntermediateRoot and call BeginInit on each element. They push each element as the current
 * parent while its bindings are resolved, then pop it before EndInit. Simple bindings read the
 * item's own data context. Command bindings climb to the enclosing UserControl and cast its
 * DataContext to ProjectTreePresenter. Command parameters come from the DataContext of the nearest
 * TreeViewItem.
 */
using System;
using Alta.Themes.Controls;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Xaml.Interactivity;
using CompiledAvaloniaXaml;
using BrariTix.Infrastructure.Adapters.Behaviors;
using BrariTix.Infrastructure.Adapters.Presenters;

namespace BrariTix.Infrastructure.Details.Views
{
    /// <summary>
    /// Interaction logic for ProjectTreeView.axaml
    /// </summary>
    public partial class ProjectTreeView : UserControl
    {
        private partial class XamlClosure_8
        {
            /// <summary>
            /// Returns the StackPanel root as object. The icon and name text are its only children,
            /// while the tooltip panel and context menu hang off attached or ordinary properties
            /// instead of Children.
            /// </summary>
            public static object BuildProgramLinkItem(IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                context.IntermediateRoot = new StackPanel();
                var root = (StackPanel)context.IntermediateRoot;
                // BeginInit defers initialization until the matching EndInit at the end of the
                // method, so every child, binding and behavior is in place before the root
                // finishes initializing.
                root.BeginInit();
                context.PushParent(root);
                root.Orientation = Orientation.Horizontal;
                // A transparent brush rather than no brush makes the whole panel area respond to
                // pointer hits, not only the pixels of the icon and text.
                root.Background = new ImmutableSolidColorBrush(Colors.Transparent);
                root.Focusable = true;

                // The Default class is set while the value read through XamlIlHelpers.btg() is
                // null or empty. The Error class below uses the same path with the opposite
                // converter, so for "" only Default applies and for "x" only Error applies.
                var defaultClass = new CompiledBindingExtension(new CompiledBindingPathBuilder(1)
                    .Property(XamlIlHelpers.btg(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
                defaultClass.Converter = StringConverters.IsNullOrEmpty;
                // The target is named as the string "class:Default" only for the duration of
                // ProvideValue. It is cleared right after so the next extension does not see a
                // stale target.
                context.ProvideTargetProperty = "class:Default";
                IBinding classBinding = defaultClass.ProvideValue(context);
                context.ProvideTargetProperty = null;
                StyledElementExtensions.BindClass(root, "Default", classBinding, null);

                var errorClass = new CompiledBindingExtension(new CompiledBindingPathBuilder(1)
                    .Property(XamlIlHelpers.btg(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
                errorClass.Converter = StringConverters.IsNotNullOrEmpty;
                context.ProvideTargetProperty = "class:Error";
                classBinding = errorClass.ProvideValue(context);
                context.ProvideTargetProperty = null;
                StyledElementExtensions.BindClass(root, "Error", classBinding, null);

                // The tooltip opens at the pointer position, shifted 20 units upward.
                ToolTip.SetVerticalOffset(root, -20d);
                ToolTip.SetPlacement(root, PlacementMode.Pointer);

                // The tooltip service is enabled only when the same btg() value is non-empty, so
                // the tooltip appears only while the item carries the Error class.
                var toolTipEnabled = new CompiledBindingExtension(new CompiledBindingPathBuilder(1)
                    .Property(XamlIlHelpers.btg(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
                toolTipEnabled.Converter = StringConverters.IsNotNullOrEmpty;
                context.ProvideTargetProperty = ToolTip.ServiceEnabledProperty;
                var toolTipEnabledBinding = toolTipEnabled.ProvideValue(context);
                context.ProvideTargetProperty = null;
                AvaloniaObjectExtensions.Bind(root, ToolTip.ServiceEnabledProperty, toolTipEnabledBinding, null);

                // A DragBehavior is attached through the Interaction behaviors collection.
                // IsEnabled is set between its own BeginInit and EndInit before it is added to the
                // root.
                var behaviors = Interaction.GetBehaviors(root);
                var dragBehavior = new DragBehavior();
                dragBehavior.BeginInit();
                dragBehavior.IsEnabled = true;
                dragBehavior.EndInit();
                behaviors.Add(dragBehavior);

                // This panel becomes the tooltip content through ToolTip.SetTip, not through
                // root.Children. It is still pushed as the current parent so the bindings of its
                // text blocks are resolved under it.
                var toolTipPanel = new StackPanel();
                toolTipPanel.BeginInit();
                ToolTip.SetTip(root, toolTipPanel);
                context.PushParent(toolTipPanel);
                toolTipPanel.Orientation = Orientation.Vertical;

                var titleText = new TextBlock();
                titleText.BeginInit();
                toolTipPanel.Children.Add(titleText);
                context.PushParent(titleText);
                titleText.FontWeight = Avalonia.Media.FontWeight.Bold;
                titleText.FontSize = 12d;
                titleText.TextWrapping = TextWrapping.Wrap;
                // The bold title reads the value from XamlIlHelpers.btj() and wraps long text at
                // 12 units font size.
                var title = new CompiledBindingExtension(new CompiledBindingPathBuilder(1)
                    .Property(XamlIlHelpers.btj(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
                context.ProvideTargetProperty = TextBlock.TextProperty;
                var titleBinding = title.ProvideValue(context);
                context.ProvideTargetProperty = null;
                AvaloniaObjectExtensions.Bind(titleText, TextBlock.TextProperty, titleBinding, null);
                // Every PopParent must match the preceding PushParent. Popping out of order would
                // leave later bindings resolved against the wrong parent.
                context.PopParent();
                titleText.EndInit();

                var errorText = new TextBlock();
                errorText.BeginInit();
                toolTipPanel.Children.Add(errorText);
                context.PushParent(errorText);
                errorText.Margin = new Thickness(0d, 5d, 0d, 5d);
                errorText.TextWrapping = TextWrapping.Wrap;
                // The second line of the tooltip shows the same btg() value that drives the
                // classes and tooltip enabling, spaced 5 units above and below.
                var error = new CompiledBindingExtension(new CompiledBindingPathBuilder(1)
                    .Property(XamlIlHelpers.btg(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
                context.ProvideTargetProperty = TextBlock.TextProperty;
                var errorBinding = error.ProvideValue(context);
                context.ProvideTargetProperty = null;
                AvaloniaObjectExtensions.Bind(errorText, TextBlock.TextProperty, errorBinding, null);
                context.PopParent();
                errorText.EndInit();

                // This pops the tooltip panel, returning the parent stack to the root before the
                // context menu is built.
                context.PopParent();
                toolTipPanel.EndInit();

                // The menu is attached through root.ContextMenu rather than as a child, so it does
                // not take part in the panel's horizontal layout.
                var contextMenu = new ContextMenu();
                contextMenu.BeginInit();
                root.ContextMenu = contextMenu;
                context.PushParent(contextMenu);

                var unlinkItem = new MenuItem();
                unlinkItem.BeginInit();
                contextMenu.Items.Add(unlinkItem);
                context.PushParent(unlinkItem);
                // The Delete gesture is assigned to the item's InputGesture, and the header text
                // comes from the resource class.
                unlinkItem.InputGesture = KeyGesture.Parse("Delete");
                unlinkItem.Header = global::BrariTix.Infrastructure.Properties.Resources.ProjectTreeContextMenu_UnlinkProgram;

                // The path starts at the nearest UserControl ancestor (index 0), reads its
                // DataContext, casts it to ProjectTreePresenter and then reads the property from
                // XamlIlHelpers.bqq(). FallbackValue applies when that chain cannot be resolved.
                var unlinkCommand = new CompiledBindingExtension(new CompiledBindingPathBuilder(1)
                    .Ancestor(typeof(UserControl), 0)
                    .Property(StyledElement.DataContextProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                    .TypeCast<ProjectTreePresenter>()
                    .Property(XamlIlHelpers.bqq(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
                unlinkCommand.FallbackValue = "?";
                context.ProvideTargetProperty = MenuItem.CommandProperty;
                var unlinkCommandBinding = unlinkCommand.ProvideValue(context);
                context.ProvideTargetProperty = null;
                AvaloniaObjectExtensions.Bind(unlinkItem, MenuItem.CommandProperty, unlinkCommandBinding, null);

                // The command parameter is the DataContext of the nearest TreeViewItem ancestor,
                // which is the tree node that hosts this element. It is applied through
                // XamlDynamicSetters.byk instead of AvaloniaObjectExtensions.Bind.
                var unlinkParameter = new CompiledBindingExtension(new CompiledBindingPathBuilder(1)
                    .Ancestor(typeof(TreeViewItem), 0)
                    .Property(StyledElement.DataContextProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor).Build());
                context.ProvideTargetProperty = MenuItem.CommandParameterProperty;
                var unlinkParameterBinding = unlinkParameter.ProvideValue(context);
                context.ProvideTargetProperty = null;
                XamlDynamicSetters.byk(unlinkItem, unlinkParameterBinding);

                // The first pop removes the menu item and the second removes the menu, returning
                // the parent stack to the root.
                context.PopParent();
                unlinkItem.EndInit();
                context.PopParent();
                contextMenu.EndInit();

                // Stretch.None keeps the image at its own size. The 5-unit left and right margins
                // separate it from the panel edge and the name text.
                var icon = new Image();
                icon.BeginInit();
                root.Children.Add(icon);
                context.PushParent(icon);
                var iconSource = new CompiledBindingExtension(new CompiledBindingPathBuilder(1)
                    .Property(XamlIlHelpers.btm(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
                context.ProvideTargetProperty = Image.SourceProperty;
                var iconSourceBinding = iconSource.ProvideValue(context);
                context.ProvideTargetProperty = null;
                AvaloniaObjectExtensions.Bind(icon, Image.SourceProperty, iconSourceBinding, null);
                icon.Stretch = Stretch.None;
                icon.VerticalAlignment = Avalonia.Layout.VerticalAlignment.Center;
                icon.Margin = new Thickness(5d, 0d, 5d, 0d);
                context.PopParent();
                icon.EndInit();

                // The name text, read through XamlIlHelpers.bto(), comes after the icon in the
                // horizontal order.
                var nameText = new TextBlock();
                nameText.BeginInit();
                root.Children.Add(nameText);
                context.PushParent(nameText);
                var name = new CompiledBindingExtension(new CompiledBindingPathBuilder(1)
                    .Property(XamlIlHelpers.bto(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
                context.ProvideTargetProperty = TextBlock.TextProperty;
                var nameBinding = name.ProvideValue(context);
                context.ProvideTargetProperty = null;
                AvaloniaObjectExtensions.Bind(nameText, TextBlock.TextProperty, nameBinding, null);
                context.PopParent();
                nameText.EndInit();

                // This last pop empties the stack pushed at the start, and root.EndInit then runs
                // with all children in place.
                context.PopParent();
                root.EndInit();
                return root;
            }

            /// <summary>
            /// Returns an EditableBlock whose commit and cancel commands both come from the
            /// presenter on the enclosing UserControl. Both receive the same TreeViewItem
            /// DataContext as their parameter.
            /// </summary>
            public static object BuildAddingItem(IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                context.IntermediateRoot = new EditableBlock();
                var block = (EditableBlock)context.IntermediateRoot;
                block.BeginInit();
                context.PushParent(block);

                // Same ancestor, cast and fallback chain as the unlink command, ending at the
                // property from XamlIlHelpers.bsf().
                var commitCommand = new CompiledBindingExtension(new CompiledBindingPathBuilder(1)
                    .Ancestor(typeof(UserControl), 0)
                    .Property(StyledElement.DataContextProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                    .TypeCast<ProjectTreePresenter>()
                    .Property(XamlIlHelpers.bsf(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
                commitCommand.FallbackValue = "?";
                context.ProvideTargetProperty = EditableBlock.CommitChangesCommandProperty;
                var commitCommandBinding = commitCommand.ProvideValue(context);
                context.ProvideTargetProperty = null;
                AvaloniaObjectExtensions.Bind(block, EditableBlock.CommitChangesCommandProperty, commitCommandBinding, null);

                // The cancel command follows the identical path but ends at XamlIlHelpers.bsh().
                var cancelCommand = new CompiledBindingExtension(new CompiledBindingPathBuilder(1)
                    .Ancestor(typeof(UserControl), 0)
                    .Property(StyledElement.DataContextProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                    .TypeCast<ProjectTreePresenter>()
                    .Property(XamlIlHelpers.bsh(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
                cancelCommand.FallbackValue = "?";
                context.ProvideTargetProperty = EditableBlock.CancelChangesCommandProperty;
                var cancelCommandBinding = cancelCommand.ProvideValue(context);
                context.ProvideTargetProperty = null;
                AvaloniaObjectExtensions.Bind(block, EditableBlock.CancelChangesCommandProperty, cancelCommandBinding, null);

                // The parameter shared by both commands is applied through XamlDynamicSetters.byq
                // rather than Bind.
                var commandParameter = new CompiledBindingExtension(new CompiledBindingPathBuilder(1)
                    .Ancestor(typeof(TreeViewItem), 0)
                    .Property(StyledElement.DataContextProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor).Build());
                context.ProvideTargetProperty = EditableBlock.CommandParameterProperty;
                var commandParameterBinding = commandParameter.ProvideValue(context);
                context.ProvideTargetProperty = null;
                XamlDynamicSetters.byq(block, commandParameterBinding);

                // The display text reads XamlIlHelpers.btq(), while the editor below reads
                // XamlIlHelpers.btt(). The shown and edited values therefore come from two
                // separate accessors.
                var displayText = new CompiledBindingExtension(new CompiledBindingPathBuilder(1)
                    .Property(XamlIlHelpers.btq(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
                context.ProvideTargetProperty = EditableBlock.DisplayTextProperty;
                var displayTextBinding = displayText.ProvideValue(context);
                context.ProvideTargetProperty = null;
                AvaloniaObjectExtensions.Bind(block, EditableBlock.DisplayTextProperty, displayTextBinding, null);

                // The TextBox is assigned to EditableControl instead of a children collection, but
                // is still pushed as parent while its Text binding is resolved.
                var editor = new TextBox();
                editor.BeginInit();
                block.EditableControl = editor;
                context.PushParent(editor);
                var editorText = new CompiledBindingExtension(new CompiledBindingPathBuilder(1)
                    .Property(XamlIlHelpers.btt(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
                context.ProvideTargetProperty = TextBox.TextProperty;
                var editorTextBinding = editorText.ProvideValue(context);
                context.ProvideTargetProperty = null;
                AvaloniaObjectExtensions.Bind(editor, TextBox.TextProperty, editorTextBinding, null);
                context.PopParent();
                editor.EndInit();

                // Popping the block clears the stack pushed at the start, so EndInit runs after
                // the editor and all bindings are attached.
                context.PopParent();
                block.EndInit();
                return block;
            }
        }
    }
}
