/*
 * Validates names typed into any TextBox inside the attached TreeView through one TextChanged
 * handler, which catches events routed up from text boxes bound to an IEditableNameViewModel. The
 * validator is the DataContext of the tree's nearest UserControl ancestor when it implements
 * INameValidator; otherwise the name counts as valid. A failure with a message becomes the
 * TextBox's validation error, and anything else clears its errors.
 */
using System.ComponentModel.DataAnnotations;
using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;
using BrariTix.Infrastructure.Adapters.Presenters;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;
using Avalonia;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using PropertyModels.ComponentModel.DataAnnotations;

namespace BrariTix.Infrastructure.Adapters.Behaviors;

internal class TextBoxBehaviour : Behavior<TreeView>
{
    protected override void OnAttachedToVisualTree()
    {
        base.OnAttachedToVisualTree();
        
        if (AssociatedObject is null) return;
        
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
        // Other TextBoxes in the tree, or ones bound to other data, are ignored.
        if (e.Source is not TextBox { DataContext: IEditableNameViewModel viewModel } textBox) return;
        
        var result = Validation(viewModel);
        
        // A failure without a message clears the errors just like a success.
        if (result.IsFailure() && result?.ErrorMessage != null)
        {
            DataValidationErrors.SetErrors(textBox, [result.ErrorMessage]);
        }
        else
        {
            DataValidationErrors.ClearErrors(textBox);
        }
    }

    private ValidationResult Validation(IEditableNameViewModel viewModel)
    {
        if (AssociatedObject?.FindAncestorOfType<UserControl>() is not { DataContext: INameValidator validator }) 
            return ValidationResult.Success;
        
        return validator.Validation(viewModel);
    }
}
