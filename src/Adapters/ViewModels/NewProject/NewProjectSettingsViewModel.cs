/*
 * The settings page of the new-project wizard: project folder, name and author, checked by NewProjectSettingsValidator.
 */
using System.Collections;
using System.ComponentModel;
using BrariTix.Infrastructure.Adapters.Validators;

namespace BrariTix.Infrastructure.Adapters.ViewModels.NewProject;

/// <summary>
/// Implements INotifyDataErrorInfo so bindings can show each property's messages from
/// ValidationErrors.
/// </summary>
public sealed class NewProjectSettingsViewModel : ViewModelBase, INotifyDataErrorInfo
{
    /// <summary>
    /// One validator is shared by all instances.
    /// </summary>
    private static readonly NewProjectSettingsValidator Validator = new();
    private string _path;
    private string _fileName;
    private string _authorName;
    private bool _canSetInitFocus = true;

    public NewProjectSettingsViewModel(string path, string fileName, string authorName)
    {
        _path = path;
        _fileName = fileName;
        _authorName = authorName;
        // Validates once at construction, so errors exist before any edit; the fields are set
        // directly rather than through SetProperty.
        UpdateErrors();
    }

    /// <summary>
    /// Null is stored as an empty string.
    /// </summary>
    public string Path { get => _path; set => SetProperty(ref _path, value ?? string.Empty); }
    public string FileName { get => _fileName; set => SetProperty(ref _fileName, value ?? string.Empty); }
    public string AuthorName { get => _authorName; set => SetProperty(ref _authorName, value ?? string.Empty); }
    public bool CanSetInitFocus { get => _canSetInitFocus; set => SetProperty(ref _canSetInitFocus, value); }

    public IReadOnlyDictionary<string, string[]> ValidationErrors { get; private set; } = new Dictionary<string, string[]>();

    /// <summary>
    /// True when at least one property has a message.
    /// </summary>
    public bool HasErrors => ValidationErrors.Count > 0;

    public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

    /// <summary>
    /// A null or unknown property name gives an empty sequence.
    /// </summary>
    public IEnumerable GetErrors(string? propertyName) =>
        propertyName is not null && ValidationErrors.TryGetValue(propertyName, out var errors) ? errors : [];

    public void UpdateErrors()
    {
        var old = ValidationErrors;
        // Groups the validator's errors by property; for example, two FileName errors and one Path
        // error give two keys, with two messages and one.
        ValidationErrors = Validator.Validate(this).Errors
                                    .GroupBy(error => error.PropertyName)
                                    .ToDictionary(group => group.Key, group => group.Select(error => error.ErrorMessage).ToArray());
        // Raises ErrorsChanged for the union of old and new keys, so a property whose errors just
        // cleared is notified too: old {Path} and new {FileName} notify both.
        foreach (var name in old.Keys.Union(ValidationErrors.Keys))
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(name));
        }
        // Both are computed or privately set, so they are announced explicitly.
        OnPropertyChanged(nameof(HasErrors));
        OnPropertyChanged(nameof(ValidationErrors));
    }
}
