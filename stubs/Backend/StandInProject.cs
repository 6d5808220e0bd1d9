/*
 * Stand-in for the application back end's project model and store: keeps the model of the project
 * that the stand-in orchestrators created or opened, changes it as the tree scenarios ask, and
 * writes it to the project file on Save. The project file is plain JSON: an object whose keys each
 * hold a list of strings — target, targetFile, modification, author, and the model: program,
 * function, functionBlock, task, link ("Task>Program", in execution order), tcpMaster, tcpServer,
 * uart, slave ("Master>Slave"), configurator (the configurator devices' names), library, the text
 * of each component ("text:Name", one line each; a configurator device's tags "tags:Name"),
 * and what the device gets with the program: breakpoint ("Program:line[:off]"), force and prepare
 * ("Variable:value"). A change marks the title modified; Save clears the mark.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using AgentModel.Contract;
using Application.Messages.MainPresenter;

namespace BrariTix.Infrastructure.Stubs.Backend;

internal sealed class StandInProject(Func<IAgent> mainWindow)
{
    private Dictionary<string, List<string>> _values = [];
    private readonly Dictionary<Guid, (string Key, string Name)> _ids = [];

    public string? FileName { get; private set; }

    public string Name => Path.GetFileNameWithoutExtension(FileName) ?? string.Empty;

    /// <summary>Whether the model holds changes that Save has not written.</summary>
    public bool IsModified { get; private set; }

    /// <summary>The keys of the model that name components, each announced to the tree on opening.</summary>
    public static readonly string[] ComponentKeys = ["task", "program", "function", "functionBlock", "tcpMaster", "tcpServer", "uart", "slave", "configurator"];

    public void Create(string fileName, IReadOnlyDictionary<string, string> values)
    {
        if (File.Exists(fileName))
        {
            throw new IOException($"The project file {fileName} exists already.");
        }
        Directory.CreateDirectory(Path.GetDirectoryName(fileName)!);
        var created = values.ToDictionary(pair => pair.Key, pair => new List<string> { pair.Value });
        Write(fileName, created);
        Load(fileName, created);
    }

    public void Open(string fileName)
    {
        Dictionary<string, List<string>>? values;
        try
        {
            values = JsonSerializer.Deserialize<Dictionary<string, List<string>>>(File.ReadAllText(fileName));
        }
        catch (JsonException exception)
        {
            throw new InvalidDataException($"{fileName} is not a project file: {exception.Message}", exception);
        }
        if (values is null || !values.ContainsKey("target"))
        {
            throw new InvalidDataException($"{fileName} is not a project file: it names no target.");
        }
        if (values.FirstOrDefault(pair => pair.Value is null || pair.Value.Any(entry => entry is null || pair.Key is "link" or "slave" && entry.Split('>') is not [{ Length: > 0 }, { Length: > 0 }])).Key is { } malformed)
        {
            throw new InvalidDataException($"{fileName} is not a project file: an entry of {malformed} is malformed.");
        }
        Load(fileName, values);
    }

    public void Save()
    {
        Write();
        IsModified = false;
        _ = mainWindow().Send(new UpdateTitle(Name, false));
    }

    /// <summary>The values of the key, in order; empty when no project is open.</summary>
    public IReadOnlyList<string> Values(string key) => _values.TryGetValue(key, out var list) ? list.ToList() : [];

    /// <summary>The id a component of the model goes by: the same kind and name always give the same id.</summary>
    public static Guid IdOf(string key, string name) => new(MD5.HashData(Encoding.UTF8.GetBytes(key + ">" + name)));

    /// <summary>The kind and name of the component with the id, if the model holds it.</summary>
    public (string Key, string Name)? Component(Guid id) => _ids.TryGetValue(id, out var component) ? component : null;

    /// <summary>The id of the model's component of the kind and name: IdOf for one the file held, the tree's for one added since.</summary>
    public Guid Id(string key, string name) => _ids.FirstOrDefault(pair => pair.Value == (key, name)).Key;

    /// <summary>Adds a component; a slave device is kept with the Modbus master it is added to.</summary>
    public void Add(Guid id, string key, string name, Guid parent)
    {
        List(key).Add(key == "slave" ? Component(parent)?.Name + ">" + name : name);
        _ids[id] = (key, name);
        MarkModified();
    }

    /// <summary>Renames the component, its links or slaves, and its text (names are unique in a project).</summary>
    public void Rename(Guid id, string newName)
    {
        if (Component(id) is not var (key, name)) return;
        // A configurator device's name is its own: no link or slave goes by it.
        foreach (var list in (key == "configurator" ? [key] : new[] { key, "link", "slave" }).Distinct().Select(List))
        {
            for (var i = 0; i < list.Count; i++) list[i] = string.Join('>', list[i].Split('>').Select(part => part == name ? newName : part));
        }
        if (_values.Remove(TextKey(key, name), out var text)) _values[TextKey(key, newName)] = text;
        _ids[id] = (key, newName);
        MarkModified();
    }

    /// <summary>Removes the component and its text; a task takes its links along, a Modbus master its slaves.</summary>
    public void Remove(Guid id)
    {
        if (Component(id) is not var (key, name)) return;
        List(key).RemoveAll(entry => NameIn(key, entry) == name);
        _values.Remove(TextKey(key, name));
        _ids.Remove(id);
        if (key is "task" or "tcpMaster") List(key == "task" ? "link" : "slave").RemoveAll(entry => entry.StartsWith(name + ">", StringComparison.Ordinal));
        MarkModified();
    }

    /// <summary>Replaces the values of the key, as an editor saves them.</summary>
    public void SetValues(string key, IEnumerable<string> values)
    {
        _values[key] = values.ToList();
        MarkModified();
    }

    /// <summary>The declaration that opens a POU's text: PROGRAM, FUNCTION or FUNCTION_BLOCK and a name.</summary>
    public static readonly System.Text.RegularExpressions.Regex Declaration =
        new(@"\b(PROGRAM|FUNCTION_BLOCK|FUNCTION)\s+(\w+)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

    /// <summary>The name the POU's text declares; null when it has no declaration.</summary>
    public string? DeclaredName(string name) =>
        Declaration.Match(string.Join('\n', Values("text:" + name))) is { Success: true } match ? match.Groups[2].Value : null;

    /// <summary>The key of the component's text: a configurator device's tags go by their own key.</summary>
    public static string TextKey(string key, string name) => (key == "configurator" ? "tags:" : "text:") + name;

    /// <summary>The component's name in an entry of the key: a slave's entry names its master first.</summary>
    public static string NameIn(string key, string entry) => key == "slave" ? entry[(entry.IndexOf('>') + 1)..] : entry;

    /// <summary>The programs the task runs, in execution order (0 first).</summary>
    public List<string> Links(string task) =>
        List("link").Select(link => link.Split('>', 2)).Where(parts => parts[0] == task).Select(parts => parts[1]).ToList();

    /// <summary>Replaces the task's links with the programs given, in that order.</summary>
    public void SetLinks(string task, IEnumerable<string> programs)
    {
        var links = List("link");
        links.RemoveAll(link => link.StartsWith(task + ">", StringComparison.Ordinal));
        links.AddRange(programs.Select(program => task + ">" + program));
        MarkModified();
    }

    private List<string> List(string key) => _values.TryGetValue(key, out var list) ? list : _values[key] = [];

    private void Load(string fileName, Dictionary<string, List<string>> values)
    {
        _values = values;
        _ids.Clear();
        foreach (var key in ComponentKeys)
        {
            foreach (var name in Values(key).Select(entry => NameIn(key, entry))) _ids[IdOf(key, name)] = (key, name);
        }
        FileName = fileName;
        IsModified = false;
    }

    private void Write() => Write(FileName ?? throw new InvalidOperationException("No project is open."), _values);

    private static void Write(string fileName, Dictionary<string, List<string>> values) =>
        File.WriteAllText(fileName, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));

    private void MarkModified()
    {
        IsModified = true;
        _ = mainWindow().Send(new UpdateTitle(Name, true));
    }
}
