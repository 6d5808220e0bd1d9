/*
 * Builds, in one static method, the control tree for a text box template: a DataValidationErrors
 * root wrapping a panel that layers a border under a three-column grid. The middle column holds a
 * dock panel with a floating label docked on top and a scroll viewer that stacks a faded hint over
 * the editable text presenter, while the outer columns take the inner left and right content. Most
 * properties follow the templated TextBox through template bindings. A few visibility bindings tie
 * elements to each other by name, so each part is registered in the shared name scope under its
 * PART_ name.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;
#nullable enable
namespace CompiledAvaloniaXaml {
    public partial class DataValidationErrorsTemplates {
        private partial class TemplateFactory {
            /// <summary>
            /// Returns the root of a freshly built tree on every call, so each templated control
            /// gets its own elements and name registrations.
            /// </summary>
            public static object BuildTemplate(IServiceProvider serviceProvider) {
                // A null provider, or one that supplies no INameScope, falls back to a new
                // NameScope. All Register calls below then use that same instance; ElementName
                // lookups go to the name scope the bound element finds itself in.
                var nameScope = serviceProvider?.GetService(typeof(INameScope)) as INameScope ?? new NameScope();

                // The validation-errors control is the outermost element, so error display wraps
                // the whole box, border included.
                var root = new DataValidationErrors();
                var rootPanel = new Panel();
                // A plain Panel stacks its children in one cell, so the border and the content
                // border below overlap instead of sitting side by side.
                root.Content = rootPanel;

                // Draws the background and border line of the box, taking brush, thickness, corner
                // radius and minimum size from the templated control.
                var borderElement = new Border { Name = "PART_BorderElement" };
                rootPanel.Children.Add(borderElement);
                nameScope.Register("PART_BorderElement", borderElement);
                borderElement.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty));
                borderElement.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty));
                borderElement.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty));
                borderElement.Bind(Border.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty));
                borderElement.Bind(Layoutable.MinWidthProperty, new TemplateBinding(Layoutable.MinWidthProperty));
                borderElement.Bind(Layoutable.MinHeightProperty, new TemplateBinding(Layoutable.MinHeightProperty));

                var contentBorder = new Border();
                rootPanel.Children.Add(contentBorder);
                // Using BorderThickness as the margin keeps the content inside the border line.
                // For example, a thickness of 2 insets the grid by 2 on each side.
                contentBorder.Bind(Layoutable.MarginProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty));

                var grid = new Grid();
                contentBorder.Child = grid;
                // Columns are Auto, Star, Auto: the side slots size to their content and the
                // middle column takes the remaining width.
                grid.ColumnDefinitions = new ColumnDefinitions {
                    new ColumnDefinition(new GridLength(0, GridUnitType.Auto)),
                    new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
                    new ColumnDefinition(new GridLength(0, GridUnitType.Auto))
                };

                var innerLeftPresenter = new ContentPresenter();
                grid.Children.Add(innerLeftPresenter);
                // No column is set, so this presenter stays in column 0 by default, spanning only
                // that one column.
                innerLeftPresenter.SetValue(Grid.ColumnSpanProperty, 1, BindingPriority.Template);
                innerLeftPresenter.Bind(ContentPresenter.ContentProperty, new TemplateBinding(TextBox.InnerLeftContentProperty));

                // Padding from the templated control becomes this panel's margin, and the I-beam
                // cursor covers the whole text area in the middle column.
                var innerDockPanel = new DockPanel { Name = "PART_InnerDockPanel" };
                grid.Children.Add(innerDockPanel);
                nameScope.Register("PART_InnerDockPanel", innerDockPanel);
                innerDockPanel.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
                innerDockPanel.SetValue(InputElement.CursorProperty, Cursor.Parse("IBeam"), BindingPriority.Template);
                innerDockPanel.Bind(Layoutable.MarginProperty, new TemplateBinding(TemplatedControl.PaddingProperty));

                // Shows the same Watermark text as the hint, in the accent colour and at the
                // control's font size, docked above the text. It starts hidden at template
                // priority.
                var floatingWatermark = new TextBlock { Name = "PART_FloatingWatermark" };
                innerDockPanel.Children.Add(floatingWatermark);
                nameScope.Register("PART_FloatingWatermark", floatingWatermark);
                floatingWatermark.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension("SystemAccentColor"));
                floatingWatermark.Bind(TextBlock.FontSizeProperty, new TemplateBinding(TemplatedControl.FontSizeProperty));
                floatingWatermark.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);
                floatingWatermark.Bind(TextBlock.TextProperty, new TemplateBinding(TextBox.WatermarkProperty));
                floatingWatermark.SetValue(DockPanel.DockProperty, Avalonia.Controls.Dock.Top, BindingPriority.Template);

                // Read-only display of the text, trimmed with an ellipsis when it does not fit.
                var textControl = new TextBlock { Name = "PART_TextControl" };
                innerDockPanel.Children.Add(textControl);
                nameScope.Register("PART_TextControl", textControl);
                textControl.Bind(TextBlock.TextProperty, new TemplateBinding(TextBox.TextProperty));
                textControl.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis, BindingPriority.Template);
                textControl.Bind(TextBlock.TextAlignmentProperty, new TemplateBinding(TextBox.TextAlignmentProperty));
                textControl.Bind(TextBlock.TextWrappingProperty, new TemplateBinding(TextBox.TextWrappingProperty));
                textControl.Bind(Layoutable.HorizontalAlignmentProperty, new TemplateBinding(TextBox.HorizontalContentAlignmentProperty));
                textControl.Bind(Layoutable.VerticalAlignmentProperty, new TemplateBinding(TextBox.VerticalContentAlignmentProperty));
                // Shown exactly when PART_TextPresenter is hidden, because BoolConverters.Not
                // inverts its visibility. That presenter is created further down, so the lookup
                // goes by name rather than through a direct reference.
                textControl.Bind(Visual.IsVisibleProperty, new Binding(nameof(Visual.IsVisible)) {
                    ElementName = "PART_TextPresenter",
                    Converter = BoolConverters.Not
                });

                // Scroll bar visibility, scroll chaining, auto-hide and bring-into-view behaviour
                // are all copied from the templated control.
                var scrollViewer = new ScrollViewer { Name = "PART_ScrollViewer" };
                innerDockPanel.Children.Add(scrollViewer);
                nameScope.Register("PART_ScrollViewer", scrollViewer);
                scrollViewer.Bind(ScrollViewer.HorizontalScrollBarVisibilityProperty, new TemplateBinding(ScrollViewer.HorizontalScrollBarVisibilityProperty));
                scrollViewer.Bind(ScrollViewer.VerticalScrollBarVisibilityProperty, new TemplateBinding(ScrollViewer.VerticalScrollBarVisibilityProperty));
                scrollViewer.Bind(ScrollViewer.IsScrollChainingEnabledProperty, new TemplateBinding(ScrollViewer.IsScrollChainingEnabledProperty));
                scrollViewer.Bind(ScrollViewer.AllowAutoHideProperty, new TemplateBinding(ScrollViewer.AllowAutoHideProperty));
                scrollViewer.Bind(ScrollViewer.BringIntoViewOnFocusChangeProperty, new TemplateBinding(ScrollViewer.BringIntoViewOnFocusChangeProperty));
                // This style matches only a ScrollContentPresenter named PART_ContentPresenter
                // inside this scroll viewer and gives it the I-beam cursor as well.
                scrollViewer.Styles.Add(new Style(x => x.OfType<ScrollContentPresenter>().Name("PART_ContentPresenter")) {
                    Setters = {
                        new Setter(InputElement.CursorProperty, Cursor.Parse("IBeam"))
                    }
                });

                // The hint and the text presenter share one Panel cell, so the hint is drawn in
                // the same place the typed text will appear.
                var scrollPanel = new Panel();
                scrollViewer.Content = scrollPanel;

                var watermark = new TextBlock { Name = "PART_Watermark" };
                scrollPanel.Children.Add(watermark);
                nameScope.Register("PART_Watermark", watermark);
                // Half opacity sets the hint apart from real text, and it shares the text's
                // trimming, alignment and wrapping, so it lines up with where typing starts.
                watermark.SetValue(Visual.OpacityProperty, 0.5, BindingPriority.Template);
                watermark.Bind(TextBlock.TextProperty, new TemplateBinding(TextBox.WatermarkProperty));
                watermark.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis, BindingPriority.Template);
                watermark.Bind(TextBlock.TextAlignmentProperty, new TemplateBinding(TextBox.TextAlignmentProperty));
                watermark.Bind(TextBlock.TextWrappingProperty, new TemplateBinding(TextBox.TextWrappingProperty));
                watermark.Bind(Layoutable.HorizontalAlignmentProperty, new TemplateBinding(TextBox.HorizontalContentAlignmentProperty));
                watermark.Bind(Layoutable.VerticalAlignmentProperty, new TemplateBinding(TextBox.VerticalContentAlignmentProperty));
                // Visible only when both values are null or empty, combined with
                // BoolConverters.And. For example, if the control's Text is "5", the hint hides
                // even while the presenter's own text is still empty.
                watermark.Bind(Visual.IsVisibleProperty, new MultiBinding {
                    Converter = BoolConverters.And,
                    Bindings = {
                        new Binding(nameof(TextPresenter.Text)) {
                            // Refers by name to the text presenter added below in the same panel.
                            ElementName = "PART_TextPresenter",
                            Converter = StringConverters.IsNullOrEmpty
                        },
                        new Binding(nameof(TextBox.Text)) {
                            RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent),
                            Converter = StringConverters.IsNullOrEmpty
                        }
                    }
                });

                // The editing surface that draws the caret and selection inside the scroll viewer.
                var textPresenter = new TextPresenter { Name = "PART_TextPresenter" };
                scrollPanel.Children.Add(textPresenter);
                nameScope.Register("PART_TextPresenter", textPresenter);
                // Visible only while the templated control has focus. Together with the inverted
                // binding on PART_TextControl, this swaps between the trimmed read-only text when
                // unfocused and this editable presenter when focused.
                textPresenter.Bind(Visual.IsVisibleProperty, new TemplateBinding(InputElement.IsFocusedProperty));
                // TwoWay lets text changed in the presenter flow back to the control's Text. The
                // remaining bindings run one way, from the control to the presenter.
                textPresenter.Bind(TextPresenter.TextProperty, new TemplateBinding(TextBox.TextProperty) {
                    Mode = BindingMode.TwoWay
                });
                // Caret and selection positions come from the control, so the presenter draws them
                // where the control says they are.
                textPresenter.Bind(TextPresenter.CaretIndexProperty, new TemplateBinding(TextBox.CaretIndexProperty));
                textPresenter.Bind(TextPresenter.SelectionStartProperty, new TemplateBinding(TextBox.SelectionStartProperty));
                textPresenter.Bind(TextPresenter.SelectionEndProperty, new TemplateBinding(TextBox.SelectionEndProperty));
                textPresenter.Bind(TextPresenter.TextAlignmentProperty, new TemplateBinding(TextBox.TextAlignmentProperty));
                textPresenter.Bind(TextPresenter.TextWrappingProperty, new TemplateBinding(TextBox.TextWrappingProperty));
                textPresenter.Bind(TextPresenter.LineHeightProperty, new TemplateBinding(TextBox.LineHeightProperty));
                textPresenter.Bind(TextPresenter.LetterSpacingProperty, new TemplateBinding(TextBox.LetterSpacingProperty));
                // The password character and reveal flag pass straight through, so how masked text
                // is shown is left to the presenter.
                textPresenter.Bind(TextPresenter.PasswordCharProperty, new TemplateBinding(TextBox.PasswordCharProperty));
                textPresenter.Bind(TextPresenter.RevealPasswordProperty, new TemplateBinding(TextBox.RevealPasswordProperty));
                textPresenter.Bind(TextPresenter.SelectionBrushProperty, new TemplateBinding(TextBox.SelectionBrushProperty));
                textPresenter.Bind(TextPresenter.SelectionForegroundBrushProperty, new TemplateBinding(TextBox.SelectionForegroundBrushProperty));
                textPresenter.Bind(TextPresenter.CaretBrushProperty, new TemplateBinding(TextBox.CaretBrushProperty));
                textPresenter.Bind(Layoutable.HorizontalAlignmentProperty, new TemplateBinding(TextBox.HorizontalContentAlignmentProperty));
                textPresenter.Bind(Layoutable.VerticalAlignmentProperty, new TemplateBinding(TextBox.VerticalContentAlignmentProperty));

                var innerRightPresenter = new ContentPresenter();
                grid.Children.Add(innerRightPresenter);
                // Set to the right Auto column alone, so it sizes that column and leaves the middle
                // text column free.
                innerRightPresenter.SetValue(Grid.ColumnProperty, 2, BindingPriority.Template);
                innerRightPresenter.SetValue(Grid.ColumnSpanProperty, 1, BindingPriority.Template);
                innerRightPresenter.Bind(ContentPresenter.ContentProperty, new TemplateBinding(TextBox.InnerRightContentProperty));

                // The name scope is not returned; callers see only the root, and the named parts
                // remain reachable through the scope they passed in.
                return root;
            }
        }
    }
}
