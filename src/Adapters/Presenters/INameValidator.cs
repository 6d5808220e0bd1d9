/*
 * Checks the name typed into a tree node's edit box.
 */
using System.ComponentModel.DataAnnotations;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public interface INameValidator
{
    ValidationResult Validation(IEditableNameViewModel viewModel);
}
