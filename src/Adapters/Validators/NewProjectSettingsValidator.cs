/*
 * Validates the new-project form's name and save folder with FluentValidation rules, each check
 * paired with a resource message. The name must be non-empty, at most 255 characters long, free of
 * forbidden characters and not a reserved name. The folder must be non-empty and rooted, and free
 * of invalid characters. Combined with the name and the project extension, it must fit the length
 * limit. It must have no project file in it or in any ancestor, and it must be empty if it already
 * exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FluentValidation;
using BrariTix.Infrastructure.Adapters.ViewModels.NewProject;
using BrariTix.Infrastructure.Properties;

namespace BrariTix.Infrastructure.Adapters.Validators;

public sealed class NewProjectSettingsValidator : AbstractValidator<NewProjectSettingsViewModel>
{
    /// <summary>
    /// The system's invalid path characters plus wildcard, redirection, pipe and quote characters,
    /// which the system list may omit.
    /// </summary>
    private readonly IEnumerable<char> _invalidCharsForFilePath;
    /// <summary>
    /// Limit for the whole combined project file path, not only the name.
    /// </summary>
    private const int MaxProjectPathLength = 260;

    public NewProjectSettingsValidator()
    {
        _invalidCharsForFilePath = Path.GetInvalidPathChars().Concat(['<', '>', '"', '?', '*', '|']);

        RuleFor(x => x.FileName)
            .NotEmpty().WithMessage(Resources.NewProject_Errors_ProjectNameCannotBeEmpty)
            .MaximumLength(255).WithMessage(Resources.NewProject_Errors_ProjectNameOrPathLengthExceeded)
            .Must(DoNotHaveInvalidCharsInFileName)
            .WithMessage(Resources.NewProject_Errors_ContainsInvalidCharacters)
            .Must(NotBeReservedFileName)
            .WithMessage(Resources.NewProject_Errors_ContainsInvalidCharacters);

        // Each later check returns true on an empty path so that only the NotEmpty message reports
        // it, since FluentValidation still runs the following checks by default.
        RuleFor(x => x.Path)
            .NotEmpty()
            .WithMessage(Resources.NewProject_Errors_SavePathCannotBeEmpty)
            .Must((model, path) => ProjectPathLengthNotExceeded(model.FileName, path))
            .WithMessage(Resources.NewProject_Errors_ProjectNameOrPathLengthExceeded)
            .Must(DoNotHaveInvalidCharsInPath)
            .WithMessage(Resources.NewProject_Errors_SavePathContainsInvalidCharacters)
            .Must(DoNotHaveInvalidFilesInSavePath)
            .WithMessage(Resources.NewProject_Errors_InvalidFilesInSavePath)
            .Must(SaveDirectoryIsEmpty)
            .WithMessage(Resources.NewProject_Errors_SaveDirectoryMustBeEmpty);
    }

    private static bool DoNotHaveInvalidCharsInFileName(string fileName) =>
        !NamingConstraints.InvalidCharsForName.Any(fileName.Contains);

    private static bool NotBeReservedFileName(string fileName) => !NamingConstraints.ReservedNames.Any(name => name.Equals(fileName, StringComparison.OrdinalIgnoreCase));

    private static bool ProjectPathLengthNotExceeded(string fileName, string path)
    {
        if (string.IsNullOrEmpty(path)) return true;
        // Example: a 200-character folder leaves 60 characters for the separator Path.Combine
        // inserts, the name and the extension.
        var fullPath = System.IO.Path.Combine(path, fileName + PathExtensions.ProjectFileExtension);
        return fullPath.Length <= MaxProjectPathLength;
    }

    private bool DoNotHaveInvalidCharsInPath(string path)
    {
        if (string.IsNullOrEmpty(path)) return true;
        // Relative paths also fail here, under the invalid-characters message.
        return !_invalidCharsForFilePath.Any(path.Contains) && System.IO.Path.IsPathRooted(path);
    }

    private static bool DoNotHaveInvalidFilesInSavePath(string path)
    {
        if (string.IsNullOrEmpty(path)) return true;
        var dirInfo = new DirectoryInfo(path);
        // Walks from the chosen folder up through its ancestors, skipping any that do not exist;
        // the loop ends once Parent is null, so the root itself is never searched.
        while (dirInfo.Parent != null)
        {
            if (Directory.Exists(dirInfo.FullName) && dirInfo.GetFiles($"*{PathExtensions.ProjectFileExtension}").Length > 0)
                return false;
            dirInfo = dirInfo.Parent;
        }

        return true;
    }

    private static bool SaveDirectoryIsEmpty(string path)
    {
        if (string.IsNullOrEmpty(path)) return true;
        // A folder that does not exist yet passes.
        if (!Directory.Exists(path)) return true;
        return !Directory.EnumerateFileSystemEntries(path).Any();
    }
}
