/*
 * The program's settings: "key=value" lines of the plain file settings.ini beside the program
 * ('#' starts a comment), each overridden by the environment variable BRARITIX_<KEY> when that is
 * set. Paths given relative are taken from the program's folder.
 */
namespace BrariTix.Infrastructure.Settings;

internal sealed class ProgramSettings
{
    public const string FileName = "settings.ini";
    private readonly IReadOnlyDictionary<string, string> _values;

    public ProgramSettings()
        : this(ReadFile(Path.Combine(AppContext.BaseDirectory, FileName)))
    {
    }

    internal ProgramSettings(IReadOnlyDictionary<string, string> values)
    {
        _values = values;
    }

    /// <summary>The language server's executable; by default the stand-in built beside the program.</summary>
    public string LanguageServerPath =>
        Path.Combine(AppContext.BaseDirectory,
                     Get("LanguageServerPath", "LanguageServerStandIn" + (OperatingSystem.IsWindows() ? ".exe" : "")));

    public string Get(string key, string fallback) =>
        Environment.GetEnvironmentVariable("BRARITIX_" + key.ToUpperInvariant())
        ?? (_values.TryGetValue(key, out var value) ? value : fallback);

    private static Dictionary<string, string> ReadFile(string path) =>
        (File.Exists(path) ? File.ReadAllLines(path) : [])
            .Select(line => line.Split('#')[0].Split('=', 2))
            .Where(pair => pair.Length == 2)
            .ToDictionary(pair => pair[0].Trim(), pair => pair[1].Trim(), StringComparer.OrdinalIgnoreCase);
}
