/*
 * Builds the standard paths for the program. User data sits under ApplicationData, then the
 * company, the product and the running version. Logs go inside that folder, and default projects
 * go under Documents.
 */
using System;
using System.IO;

namespace BrariTix.Infrastructure;

public sealed class PathExtensions
{
    internal static string CompanyName => "Jalmenex";

    internal static string ProductName => "Alta";

    internal static string DefaultProjectName => "Project";

    /// <summary>
    /// This is empty when there is no entry assembly or no version, and then UserAppDataPath ends
    /// at the product folder.
    /// </summary>
    internal static string ProductVersion => System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? string.Empty;

    /// <summary>
    /// Each build version gets its own settings and logs folder, and the Create option makes the
    /// base ApplicationData folder if it is missing.
    /// </summary>
    internal static string UserAppDataPath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create),
        CompanyName,
        ProductName,
        ProductVersion
    );

    internal static string LogsPath => Path.Combine(UserAppDataPath, "Logs");

    internal static string ProjectFileExtension = ".alta";

    /// <summary>
    /// These are static fields set once when the type loads, unlike the getters above, which work
    /// out their value again on each access.
    /// </summary>
    internal static string DefaultProjectPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create), ProductName);
}
