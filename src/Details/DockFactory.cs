/*
 * Builds the main window's Dock layout: the project tree on the left, the editor tabs in the
 * middle above the output pane, and the properties pane on the right. A tab document that is about
 * to close is first offered to DockableClosing, whose handlers may keep it open, unless it is
 * force-closed.
 */
using Dock.Model.Controls;
using Dock.Model.Core;
using Dock.Model.Mvvm;
using Dock.Model.Mvvm.Controls;
using EditorModule.MessageSystem;
using BrariTix.Infrastructure.Adapters.Presenters;

namespace BrariTix.Infrastructure.Details;

public class DockFactory : Factory, IDockFactory
{
    private readonly Tool _projectTree;
    private readonly DocumentDock _documentDock;
    private readonly Tool _output;
    private readonly PropertiesPresenter _properties;
    private bool _forceClosing;

    public DockFactory(Tool projectTree, DocumentDock documentDock, Tool output, PropertiesPresenter properties)
    {
        _projectTree = projectTree;
        _documentDock = documentDock;
        _output = output;
        _properties = properties;
    }

    public new event EventHandler<DockableClosingArgs>? DockableClosing;

    public override IRootDock CreateLayout()
    {
        _documentDock.Id = "Documents";
        _documentDock.Proportion = 0.75;
        _documentDock.IsCollapsable = false;

        var center = new ProportionalDock
        {
            Orientation = Orientation.Vertical,
            Proportion = 0.6,
            VisibleDockables = CreateList<IDockable>(
                _documentDock,
                new ProportionalDockSplitter(),
                ToolDock("BottomPane", 0.25, _output))
        };
        var main = new ProportionalDock
        {
            Id = "Main",
            Orientation = Orientation.Horizontal,
            VisibleDockables = CreateList<IDockable>(
                ToolDock("LeftPane", 0.2, _projectTree),
                new ProportionalDockSplitter(),
                center,
                new ProportionalDockSplitter(),
                ToolDock("RightPane", 0.2, _properties))
        };

        var root = CreateRootDock();
        root.Id = "Root";
        root.VisibleDockables = CreateList<IDockable>(main);
        root.ActiveDockable = main;
        root.DefaultDockable = main;
        return root;
    }

    public override bool OnDockableClosing(IDockable? dockable)
    {
        if (dockable is TabDocument tab && !_forceClosing)
        {
            var args = new DockableClosingArgs(tab);
            DockableClosing?.Invoke(this, args);
            if (args.Canceled)
            {
                return false;
            }
        }

        return base.OnDockableClosing(dockable);
    }

    /// <summary>Closes a tab without offering it to DockableClosing first.</summary>
    public void ForceCloseTabDocument(IDockable dockable)
    {
        _forceClosing = true;
        try
        {
            CloseDockable(dockable);
        }
        finally
        {
            _forceClosing = false;
        }
    }

    private ToolDock ToolDock(string id, double proportion, IDockable tool) => new()
    {
        Id = id,
        Proportion = proportion,
        ActiveDockable = tool,
        VisibleDockables = CreateList(tool)
    };
}
