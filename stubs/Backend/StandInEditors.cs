/*
 * Stand-in for the editor plug-ins and the library manager extension: every component kind of the
 * project model, the library manager, the device and the task manager get a tab factory. A tab is
 * titled with the component's name and holds a plain editor of its text, which the project model
 * keeps under "text:<name>" (a configurator device's tags under "tags:<name>"; the library manager edits the
 * model's "library" list, one library per line; the device's tab shows its target and
 * modification, the task manager's its tasks, read-only). Editing marks the
 * tab modified (title "*"); saving puts the text into the model, which marks the project modified. Saving the library
 * manager reports each library it attaches or detaches and each line that repeats an attached one (LibraryAttachmentFailedEvent);
 * saving a POU whose declaration changed reports its instance name and whether it mismatches the POU's name.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Media;
using Dock.Model.Core;
using EditorModule.MessageSystem;
using LibraryManager.Messages.Events;
using MessageBus;
using UniformResourceName;

namespace BrariTix.Infrastructure.Stubs.Backend;

internal sealed class StandInEditors : ExtensionPluginCompositionRoot
{
    public static readonly Urn LibraryManagerUrn = new(LibraryManagerExtension.LibraryManagerNid, "library_manager.extension");
    public static readonly Urn DeviceUrn = new(new Nid("device"), "plc"), TaskManagerUrn = new(new Nid("device"), "task_manager");

    private readonly StandInProject _project;
    private readonly IMessageBus _bus;
    private readonly Dictionary<Guid, EditorTab> _tabs = [];

    public StandInEditors(StandInProject project, IMessageBus bus)
    {
        _project = project;
        _bus = bus;
        EditorTab.AddTemplate();
    }

    public override Nid NamespaceIdentifier { get; } = new("plugin");

    public override IEnumerable<IDocumentFactoryV2> GetDocumentFactory() =>
        StandInProject.ComponentKeys.Select(key => new Factory(key == "configurator" ? StandInConfigurator.DeviceUrn : Scenario.UrnOf(key), this)).Append(new Factory(LibraryManagerUrn, this))
            .Append(new Factory(DeviceUrn, this)).Append(new Factory(TaskManagerUrn, this));

    /// <summary>Puts the text of the component's open tab into the model; false when no tab of it is open.</summary>
    public async Task<bool> Save(Guid componentUId)
    {
        if (!_tabs.TryGetValue(componentUId, out var tab)) return false;
        var before = ModelEvents.Names(_project, componentUId);
        if (KeyOf(componentUId) is "library") await SaveLibraries(tab.Text.Split('\n'));
        else _project.SetValues(KeyOf(componentUId), tab.Text.Split('\n'));
        tab.MarkSaved();
        await ModelEvents.NameState(_project, _bus, componentUId, before);
        return true;
    }

    /// <summary>Keeps the libraries of the lines, each once, and reports what changed.</summary>
    private async Task SaveLibraries(IEnumerable<string> lines)
    {
        var attached = _project.Values("library").Select(line => line.Trim()).Where(line => line.Length > 0).ToList();
        var libraries = new List<string>();
        foreach (var library in lines.Select(line => line.Trim()).Where(line => line.Length > 0))
        {
            if (libraries.Contains(library, StringComparer.OrdinalIgnoreCase))
                await _bus.Send(new LibraryAttachmentFailedEvent($"Library {library} is attached already."));
            else libraries.Add(library);
        }
        _project.SetValues("library", libraries);
        foreach (var library in libraries.Except(attached, StringComparer.OrdinalIgnoreCase))
            await _bus.Send(new LibraryAttachmentCompletedEvent($"Library {library} attached."));
        foreach (var library in attached.Except(libraries, StringComparer.OrdinalIgnoreCase))
            await _bus.Send(new LibraryDetachmentCompletedEvent($"Library {library} detached."));
    }

    /// <summary>Drops the changes of the component's open tab: its text goes back to what the model holds.</summary>
    public void Rollback(Guid componentUId)
    {
        if (_tabs.Remove(componentUId, out var tab)) tab.Text = string.Join('\n', _project.Values(KeyOf(componentUId)));
    }

    private string KeyOf(Guid componentUId) => _project.Component(componentUId) is var (key, name) ? StandInProject.TextKey(key, name) : "library";

    private IDockable Open(Guid componentUId, Urn urn)
    {
        // The device's and the task manager's tabs show what the model holds of them, read-only.
        if (urn == DeviceUrn)
            return new EditorTab(componentUId, "PLC", $"Target: {_project.Values("target").FirstOrDefault()}\nModification: {_project.Values("modification").FirstOrDefault()}", true) { DocumentUrn = urn };
        if (urn == TaskManagerUrn)
            return new EditorTab(componentUId, "Tasks", string.Join('\n', _project.Values("task")), true) { DocumentUrn = urn };
        var name = _project.Component(componentUId)?.Name ?? Properties.Resources.ProjectTreeItem_LibraryManager;
        return _tabs[componentUId] = new EditorTab(componentUId, name, string.Join('\n', _project.Values(KeyOf(componentUId)))) { DocumentUrn = urn };
    }

    private sealed class Factory(Urn urn, StandInEditors editors) : IDocumentFactoryV2
    {
        public Urn DocumentUrn => urn;

        public Task<IDockable?> CreateDocument(Guid componentUId) => Task.FromResult<IDockable?>(editors.Open(componentUId, urn));
    }
}

/// <summary>A tab of a stand-in editor: a plain text editor, read-only where nothing can be saved.</summary>
internal sealed class EditorTab : TabDocument
{
    private readonly string _name;
    private string _saved;
    private string _text;

    public EditorTab(Guid uniqueId, string name, string text, bool isReadOnly = false) : base(uniqueId)
    {
        _name = name;
        _saved = _text = text;
        IsReadOnly = isReadOnly;
        Title = name;
    }

    public bool IsReadOnly { get; }

    public string Text
    {
        get => _text;
        set
        {
            SetProperty(ref _text, value);
            Title = _name + (IsModified() ? "*" : string.Empty);
        }
    }

    public override bool IsModified() => _text != _saved;

    public void MarkSaved()
    {
        _saved = _text;
        Title = _name;
    }

    /// <summary>Shows the tabs in the document dock; added once to the application's templates.</summary>
    public static void AddTemplate()
    {
        if (Avalonia.Application.Current is { } application && !application.DataTemplates.OfType<FuncDataTemplate<EditorTab>>().Any())
        {
            application.DataTemplates.Add(new FuncDataTemplate<EditorTab>((tab, _) => new TextBox
            {
                AcceptsReturn = true,
                IsReadOnly = tab?.IsReadOnly ?? true,
                FontFamily = new FontFamily("monospace"),
                [!TextBox.TextProperty] = new Binding(nameof(Text)) { Mode = BindingMode.TwoWay }
            }));
        }
    }
}
