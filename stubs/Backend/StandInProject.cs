/*
 * Stand-in for the application back end's project store: remembers the project file that the
 * stand-in orchestrators created or opened, and reads and writes that file. The project file is a
 * plain text file of "key=value" lines; besides the target, modification and author it lists the
 * project's model, one entry a line: program=Name, task=Name, link=Task>Program (the task runs the
 * program), and what the device gets with the program: breakpoint=Program:line[:off],
 * force=Variable:value, prepare=Variable:value.
 */
using System.Security.Cryptography;
using System.Text;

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
        var values = Entries(fileName).GroupBy(entry => entry.Key).ToDictionary(group => group.Key, group => group.First().Value);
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

    /// <summary>The values of every line with the key, in file order; empty when no project is open.</summary>
    public IReadOnlyList<string> Values(string key) =>
        FileName is { } file && File.Exists(file) ? Entries(file).Where(entry => entry.Key == key).Select(entry => entry.Value).ToList() : [];

    /// <summary>The id a component of the model goes by: the same name always gives the same id.</summary>
    public static Guid IdOf(string name) => new(MD5.HashData(Encoding.UTF8.GetBytes(name)));

    private static IEnumerable<KeyValuePair<string, string>> Entries(string fileName) =>
        File.ReadAllLines(fileName)
            .Select(line => line.Split('=', 2))
            .Where(parts => parts.Length == 2)
            .Select(parts => KeyValuePair.Create(parts[0].Trim(), parts[1].Trim()));
}
