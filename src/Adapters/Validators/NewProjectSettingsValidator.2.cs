/*
 * Validates the new-project form with FluentValidation rules that are declared once in the
 * constructor, each failure mapped to a resource message. FileName must be non-empty, within the
 * name length limit, free of forbidden characters and not a reserved name. Path must be non-empty
 * and rooted, and the combined path plus name plus project extension must fit the length limit. No
 * existing directory from the chosen one upward may already hold a project file, and the chosen
 * directory must be missing or empty.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FluentValidation;
using BrariTix.Infrastructure.Adapters.ViewModels.NewProject;
using BrariTix.Infrastructure.Properties;
using static BrariTix.Infrastructure.PathExtensions;
using static System.IO.Path;

namespace BrariTix.Infrastructure.Adapters.Validators
{
    public sealed class NewProjectSettingsValidator : AbstractValidator<NewProjectSettingsViewModel>
    {
        /// <summary>
        /// Built once from the platform's invalid path characters plus the listed extra characters,
        /// which are checked whether or not the platform list already contains them.
        /// </summary>
        private readonly IEnumerable<char> _invalidCharsForFilePath;

        /// <summary>
        /// Upper bound on the full project file path: directory, file name and project extension
        /// together.
        /// </summary>
        private const int MaxProjectPathLength = 260;

        public NewProjectSettingsValidator()
        {
            _invalidCharsForFilePath = GetInvalidPathChars().Concat(new[] { '<', '>', '"', '?', '*', '|' });

            RuleFor(x => x.FileName)
                .NotEmpty().WithMessage(Resources.NewProject_Errors_ProjectNameCannotBeEmpty)
                .MaximumLength(NamingConstraints.NameMaxLength).WithMessage(Resources.NewProject_Errors_ProjectNameOrPathLengthExceeded)
                .Must(DoNotHaveInvalidCharsInFileName).WithMessage(Resources.NewProject_Errors_ContainsInvalidCharacters)
                .Must(NotBeReservedFileName).WithMessage(Resources.NewProject_Errors_ContainsInvalidCharacters);


            RuleFor(x => x.Path)
                .NotEmpty().WithMessage(Resources.NewProject_Errors_SavePathCannotBeEmpty)
                .Must((model, path) => ProjectPathLengthNotExceeded(model.FileName, path)).WithMessage(Resources.NewProject_Errors_ProjectNameOrPathLengthExceeded)
                .Must(DoNotHaveInvalidCharsInPath).WithMessage(Resources.NewProject_Errors_SavePathContainsInvalidCharacters)
                .Must(DoNotHaveInvalidFilesInSavePath).WithMessage(Resources.NewProject_Errors_InvalidFilesInSavePath)
                .Must(SaveDirectoryIsEmpty).WithMessage(Resources.NewProject_Errors_SaveDirectoryMustBeEmpty);
        }

        private static bool DoNotHaveInvalidCharsInFileName(string fileName)
            => !NamingConstraints.InvalidCharsForName.Any(fileName.Contains);

        private static bool NotBeReservedFileName(string fileName)
            => !NamingConstraints.ReservedNames.Any(name =>  name.Equals(fileName, System.StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// For example, path C:\Projects and name Demo combine to C:\Projects\Demo followed by the
        /// extension, which is 16 characters plus the extension's length and must total at most
        /// 260. An empty path passes here because NotEmpty already reports it.
        /// </summary>
        private static bool ProjectPathLengthNotExceeded(string fileName, string path)
        {
            if(string.IsNullOrEmpty(path))
                return true;

            return Combine(path, fileName + ProjectFileExtension).Length <= MaxProjectPathLength;
        }

        private bool DoNotHaveInvalidCharsInPath(string path)
        {
            if(string.IsNullOrEmpty(path))
                return true;

            // Also requires a rooted path, so a relative path such as projects\demo fails with the
            // invalid-characters message.
            return !_invalidCharsForFilePath.Any(path.Contains) && IsPathRooted(path);
        }

        private static bool DoNotHaveInvalidFilesInSavePath(string path)
        {
            if(string.IsNullOrEmpty(path))
                return true;

            // Walks from the chosen directory up through its ancestors and fails if any existing
            // one holds a file with the project extension. Directories that don't exist are
            // skipped. The loop stops when Parent is null, so the root itself is not searched.
            var directoryInfo = new DirectoryInfo(path);
            while (directoryInfo.Parent != null)
            {
                if(Directory.Exists(directoryInfo.FullName) && directoryInfo.GetFiles("*" + ProjectFileExtension).Length > 0)
                    return false;
                directoryInfo = directoryInfo.Parent;
            }

            return true;
        }

        private static bool SaveDirectoryIsEmpty(string path)
        {
            if(string.IsNullOrEmpty(path))
                return true;

            // A directory that does not exist yet counts as empty, while any file or subfolder in
            // an existing one fails the rule.
            if(!Directory.Exists(path))
                return true;

            return !Directory.EnumerateFileSystemEntries(path).Any();
        }
    }
}
