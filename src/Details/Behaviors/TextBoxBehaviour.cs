/*
 * Checks names typed into inline edit boxes inside a tree view and shows the result on the box.
 * Text-changed events from any descendant text box are caught at the tree. The edited item's view
 * model is passed to the enclosing user control's data context, when that is a name validator. The
 * handler exists only while the tree is in the visual tree.
 */
using Avalonia.Controls;
using Avalonia.VisualTree;
using Avalonia.Xaml.Interactivity;
using BrariTix.Infrastructure.Adapters.Presenters;
using PropertyModels.ComponentModel.DataAnnotations;

namespace BrariTix.Infrastructure.Details.Behaviors
{
    internal class TextBoxBehaviour : Behavior<TreeView>
    {
        protected override void OnAttachedToVisualTree()
        {
            base.OnAttachedToVisualTree();
            if (AssociatedObject is null) return;
            // A routed handler on the tree also reaches edit boxes created after attaching, so no
            // per-box wiring is needed.
            AssociatedObject.AddHandler(TextBox.TextChangedEvent, OnTextChanged);
        }

        protected override void OnDetachedFromVisualTree()
        {
            base.OnDetachedFromVisualTree();
            if (AssociatedObject is null) return;
            AssociatedObject.RemoveHandler(TextBox.TextChangedEvent, OnTextChanged);
        }

        private void OnTextChanged(object? sender, TextChangedEventArgs e)
        {
            if (e.Source is not TextBox textBox) return;
            if (textBox.DataContext is not Adapters.ViewModels.ProjectTree.IEditableNameViewModel viewModel) return;

            var validationResult = Validation(viewModel);
            // Errors are set only for a failure that carries a message; any other outcome clears
            // them, so a stale error disappears once the name becomes valid.
            if (validationResult.IsFailure() && validationResult?.ErrorMessage is not null)
            {
                DataValidationErrors.SetErrors(textBox, new[] { validationResult.ErrorMessage});
            }
            else
            {
                DataValidationErrors.ClearErrors(textBox);
            }
        }

        private System.ComponentModel.DataAnnotations.ValidationResult Validation(Adapters.ViewModels.ProjectTree.IEditableNameViewModel viewModel)
        {
            // With no UserControl ancestor, or a data context that is not an INameValidator, the
            // text counts as valid and errors get cleared.
            if (AssociatedObject?.FindAncestorOfType<UserControl>() is not {} userControl) return System.ComponentModel.DataAnnotations.ValidationResult.Success!;
            if (userControl.DataContext is not INameValidator validator) return System.ComponentModel.DataAnnotations.ValidationResult.Success!;
            return validator.Validation(viewModel);
        }
    }
}
