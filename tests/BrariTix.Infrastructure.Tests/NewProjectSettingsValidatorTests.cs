/*
 * Validates a new-project view model made of a folder path, a project name and a fixed author, and
 * compares the returned messages with the resource strings, one rule per test. All folders sit
 * under one shared temporary directory, and each test uses its own subfolder, so the non-empty and
 * nested-project cases leave the others alone.
 */
using BrariTix.Infrastructure.Adapters.Validators;
using BrariTix.Infrastructure.Adapters.ViewModels.NewProject;
using BrariTix.Infrastructure.Properties;
using Xunit;

namespace BrariTix.Infrastructure.Tests;

public class NewProjectSettingsValidatorTests
{
    /// <summary>
    /// Static, so it is created once for the class and shared by every test in it.
    /// </summary>
    private static readonly string Root = Directory.CreateTempSubdirectory().FullName;

    [Fact]
    public void A_blank_name_is_refused() =>
        Assert.Equal([Resources.NewProject_Errors_ProjectNameCannotBeEmpty], Errors("   ", Path.Combine(Root, "a")));

    [Theory]
    [InlineData("Line?1")]
    [InlineData("com1")]
    public void A_name_with_a_forbidden_character_or_a_reserved_name_is_refused(string name) =>
        Assert.Equal([Resources.NewProject_Errors_ContainsInvalidCharacters], Errors(name, Path.Combine(Root, "b")));

    [Fact]
    public void A_valid_name_in_a_new_folder_passes() =>
        Assert.Empty(Errors("Line1", Path.Combine(Root, "Line1")));

    [Fact]
    public void An_empty_folder_path_gives_only_its_own_message() =>
        Assert.Equal([Resources.NewProject_Errors_SavePathCannotBeEmpty], Errors("Line1", ""));

    [Fact]
    public void A_relative_folder_is_refused() =>
        Assert.Equal([Resources.NewProject_Errors_SavePathContainsInvalidCharacters], Errors("Line1", "projects/Line1"));

    [Fact]
    public void A_path_longer_than_the_limit_is_refused() =>
        Assert.Contains(Resources.NewProject_Errors_ProjectNameOrPathLengthExceeded, Errors("Line1", Path.Combine(Root, new string('d', 250))));

    [Fact]
    public void A_folder_that_is_not_empty_is_refused()
    {
        var folder = Directory.CreateDirectory(Path.Combine(Root, "used")).FullName;
        File.WriteAllText(Path.Combine(folder, "notes.txt"), "x");

        Assert.Equal([Resources.NewProject_Errors_SaveDirectoryMustBeEmpty], Errors("Line1", folder));
    }

    [Fact]
    public void A_folder_inside_another_project_is_refused()
    {
        var outer = Directory.CreateDirectory(Path.Combine(Root, "outer")).FullName;
        // The project file sits in the parent folder, so Line1 counts as inside another project
        // even though it doesn't exist yet.
        File.WriteAllText(Path.Combine(outer, "Outer" + PathExtensions.ProjectFileExtension), "target=x");

        Assert.Equal([Resources.NewProject_Errors_InvalidFilesInSavePath], Errors("Line1", Path.Combine(outer, "Line1")));
    }

    /// <summary>
    /// Messages come in the validator's order, so Equal also proves that no other error was
    /// reported.
    /// </summary>
    private static string[] Errors(string name, string path) =>
        new NewProjectSettingsValidator().Validate(new NewProjectSettingsViewModel(path, name, "author"))
                                         .Errors.Select(error => error.ErrorMessage).ToArray();
}
