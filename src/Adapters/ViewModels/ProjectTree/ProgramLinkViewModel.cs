/*
 * A link from a task to a program it runs: the program name, the run order, the icon and the
 * link's error.
 */
using Avalonia.Media;

namespace BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

/// <summary>
/// A task's link to a program, shown as a leaf that drops can target; it may always be removed, and
/// its removal dialog is keyed by type name and shows Name, as component nodes do.
/// </summary>
public sealed class ProgramLinkViewModel : ViewModelBase, IRemovable, IProjectTreeDroppableLeaf
{
    /// <summary>
    /// hasError sets only the flag; ErrorMessage and ErrorTitle start null and are filled
    /// afterwards.
    /// </summary>
    public ProgramLinkViewModel(string linkName, int order, IImage? image, bool hasError)
    {
        Name = linkName;
        _order = order;
        _image = image;
        _hasError = hasError;
    }

    public string Name { get; }

    public int Order { get => _order; set => SetProperty(ref _order, value); }
    private int _order;

    public IImage? Image { get => _image; set => SetProperty(ref _image, value); }
    private IImage? _image;

    public string? ErrorMessage { get => _errorMessage; set => SetProperty(ref _errorMessage, value); }
    private string? _errorMessage;

    public string? ErrorTitle { get => _errorTitle; set => SetProperty(ref _errorTitle, value); }
    private string? _errorTitle;

    public bool HasError { get => _hasError; set => SetProperty(ref _hasError, value); }
    private bool _hasError;

    /// <summary>
    /// A constant key, so one "don't ask again" choice covers every link.
    /// </summary>
    public string ToConfirmationKey() => nameof(ProgramLinkViewModel);

    public string ToDialogMessage() => string.Format(Properties.Resources.RemoveProgramLinkConfirmation, Name);

    public bool CanRemove() => true;
}
