/*
 * Stand-in for the application back end's project store: remembers the project file that the
 * stand-in orchestrators created or opened, and reads and writes that file. The project file is a
 * plain text file of "key=value" lines.
 */
namespace BrariTix.Infrastructure.Stubs.Backend;

internal sealed class StandInProject
{
    public string? FileName { get; private set; }

    public string Name => Path.GetFileNameWithoutExtension(FileName) ?? string.Empty;

    public void Create(string fileName, IReadOnlyDictionary<string, string> values)
    {
        var folder = Path.GetDirectoryName(fileName)!;
        Directory.CreateDirectory(folder);
        File.WriteAllLines(fileName, values.Select(pair => pair.Key + "=" + pair.Value));
        FileName = fileName;
    }

    public IReadOnlyDictionary<string, string> Open(string fileName)
    {
        var values = File.ReadAllLines(fileName)
                         .Select(line => line.Split('=', 2))
                         .Where(parts => parts.Length == 2)
                         .ToDictionary(parts => parts[0].Trim(), parts => parts[1].Trim());
        if (!values.ContainsKey("target"))
        {
            throw new InvalidDataException($"{fileName} is not a project file: it names no target.");
        }
        FileName = fileName;
        return values;
    }

    public void Save()
    {
        var fileName = FileName ?? throw new InvalidOperationException("No project is open.");
        var lines = File.ReadAllLines(fileName).Where(line => !line.StartsWith("saved=", StringComparison.Ordinal));
        File.WriteAllLines(fileName, lines.Append("saved=" + DateTime.Now.ToString("O")));
    }
}
