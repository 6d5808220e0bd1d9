/*
 * A tree node whose name can be edited in place: the stored name, the text being typed and
 * whether the node is in edit mode.
 */
namespace BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

public interface IEditableNameViewModel
{
    string? EditableName { get; set; }
    string OriginalName { get; set; }
    bool IsEditing { get; set; }
}
