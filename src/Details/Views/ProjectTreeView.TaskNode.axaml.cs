/*
 * Builds, in code, the tree-node template for a task: an EditableBlock that switches between a
 * display StackPanel and a TextBox for renaming. The commit and cancel commands come from the
 * enclosing UserControl's data context. The command parameter is the TreeViewItem's data context,
 * which is the task itself, and the other bindings read the task's own properties. The online-mode
 * flag, read from the ancestor UserControl, is combined with the task's running and suspended
 * flags to choose the image and to show the suspension marker. Errors add style classes and a wavy
 * underline, and the context menu lists the task's MenuItems.
 */
using System;
using Alta.Themes.Controls;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Svg;

namespace BrariTix.Infrastructure.Details.Views;

public partial class ProjectTreeView : UserControl
{
    private partial class XamlClosure_13
    {
        /// <summary>
        /// Uses the service provider to resolve static resources and the SVG asset, and returns a
        /// new control tree on each call, so every tree node gets its own instances.
        /// </summary>
        public static object BuildTaskItem(IServiceProvider serviceProvider)
        {
            EditableBlock editableBlock = new EditableBlock();

            // FindAncestor with AncestorType UserControl walks up to the nearest enclosing
            // UserControl, so all nodes share one set of commands rather than each task carrying
            // its own.
            editableBlock.Bind(EditableBlock.CommitChangesCommandProperty, new Binding("DataContext.CommitChangesCommand")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(UserControl) },
                FallbackValue = "?"
            });
            editableBlock.Bind(EditableBlock.CancelChangesCommandProperty, new Binding("DataContext.CancelChangesCommand")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(UserControl) },
                FallbackValue = "?"
            });
            // Passes the task rather than the view's data context, so the shared commands know
            // which node to commit or cancel.
            editableBlock.Bind(EditableBlock.CommandParameterProperty, new Binding("DataContext")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(TreeViewItem) }
            });
            editableBlock.Classes.Add("Task");
            editableBlock.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
            // Both classes follow IsUnavailable, so an unavailable task is also styled as an
            // error, and the tooltip service on the next line is enabled only in that case.
            editableBlock.BindClass("WithError", new Binding("IsUnavailable"), null);
            editableBlock.Bind(ToolTip.ServiceEnabledProperty, new Binding("IsUnavailable"));
            editableBlock.Bind(EditableBlock.DisplayTextProperty, new Binding("Name"));
            // TwoWay lets the block write its editing state back to the task as well as read it.
            editableBlock.Bind(EditableBlock.IsEditingProperty, new Binding("IsEditing")
            {
                Mode = BindingMode.TwoWay
            });
            editableBlock.Bind(EditableBlock.ErrorMessageProperty, new Binding("NodeMessage.Message"));
            editableBlock.ErrorSeverity = ToolTipSeverity.Error;

            // The converter receives its values in order: the online-mode flag first, then
            // IsRunning.
            MultiBinding imageBinding = new MultiBinding
            {
                Converter = (IMultiValueConverter)new StaticResourceExtension("TaskImageConverter").ProvideValue(serviceProvider)
            };
            imageBinding.Bindings.Add(new Binding("DataContext.ViewModel.IsOnlineModeEnabled")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(UserControl) },
                FallbackValue = "?"
            });
            imageBinding.Bindings.Add(new Binding("IsRunning"));
            editableBlock.Bind(EditableBlock.ImageProperty, imageBinding);

            TextBox textBox = new TextBox();
            editableBlock.EditableControl = textBox;
            // TextBox.Text binds two-way by default, so typed text flows into EditableName.
            textBox.Bind(TextBox.TextProperty, new Binding("EditableName"));

            StackPanel stackPanel = new StackPanel();
            editableBlock.OriginalControl = stackPanel;
            stackPanel.Theme = (ControlTheme)new StaticResourceExtension("ControlWithTooltip").ProvideValue(serviceProvider);
            stackPanel.Orientation = Orientation.Horizontal;

            Image image = new Image();
            stackPanel.Children.Add(image);
            image.Source = (IImage)new SvgImageExtension("../../Assets/ProjectTree_Task_SuspenseMarker.svg").ProvideValue(serviceProvider);
            image.Margin = new Thickness(0d, 0d, 3d, 0d);
            // The marker shows only when all three values are true, for example online mode on,
            // linked program suspended and IsRunning false; the "!" prefix negates IsRunning.
            MultiBinding suspendedBinding = new MultiBinding
            {
                Converter = BoolConverters.And
            };
            suspendedBinding.Bindings.Add(new Binding("DataContext.ViewModel.IsOnlineModeEnabled")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(UserControl) },
                FallbackValue = "?"
            });
            suspendedBinding.Bindings.Add(new Binding("IsLinkedProgramSuspended"));
            suspendedBinding.Bindings.Add(new Binding("!IsRunning"));
            image.Bind(Visual.IsVisibleProperty, suspendedBinding);

            Border border = new Border();
            stackPanel.Children.Add(border);
            // The underline class applies whenever NodeMessage.Message is non-empty, whether or not the
            // task is unavailable.
            border.BindClass("WavyUnderlineError", new Binding("NodeMessage.Message")
            {
                Converter = StringConverters.IsNotNullOrEmpty
            }, null);

            TextBlock textBlock = new TextBlock();
            border.Child = textBlock;
            textBlock.Bind(TextBlock.TextProperty, new Binding("Name"));

            ContextMenu contextMenu = new ContextMenu();
            editableBlock.ContextMenu = contextMenu;
            // The menu gets the same unavailable class as the block, so its items can be styled
            // the same way.
            contextMenu.BindClass("UnavailableComponent", new Binding("IsUnavailable"), null);
            contextMenu.Bind(ItemsControl.ItemsSourceProperty, new Binding("MenuItems"));

            return editableBlock;
        }
    }
}
