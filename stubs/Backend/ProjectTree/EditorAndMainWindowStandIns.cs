/*
 * Stand-ins for what the project tree talks to outside the tree: the editor module on the message
 * bus (opens a component's document as a tab of the document dock, and ends the scenario whose
 * tab was brought forward), and, only while the main window's own bindings are absent, its error
 * handler, log and document dock agents.
 */
using AgentModel.Contract;
using Application.Messages;
using EditorModule.MessageSystem;
using FunctionalProgramming;
using MessageBus;
using ProjectTree.Messages.Events;

namespace BrariTix.Stubs.Backend.ProjectTree;

internal sealed class StandInEditorEndPoint : MessageEndPoint
{
    public StandInEditorEndPoint(Func<IAgent> documentDock)
    {
        RegisterCommandHandler<OpenDocument>(c =>
            documentDock().Send(new ActivateOrOpenTab(c.ComponentUId, c.PluginUrn, _ => Task.CompletedTask)));
        RegisterEventHandler<DocumentTabActived>(e =>
        {
            e.Header.Complete();
            return Task.CompletedTask;
        });
    }
}

/// <summary>Collects what it is sent; the main window's real agents replace it once bound.</summary>
internal sealed class StandInAgent<T> : IAgent<T>, IAgent
{
    public List<object?> Received { get; } = [];
    public string? Name => typeof(T).Name;

    public Task Send(T message)
    {
        Received.Add(message);
        if (message is Exception exception) Console.Error.WriteLine(exception);
        return Task.CompletedTask;
    }

    /// <summary>As a document dock it opens every tab at once and reports success.</summary>
    public Task Send(object message)
    {
        Received.Add(message);
        return message is ActivateOrOpenTab tab ? tab.OnSuccess(Unit.Default) : Task.CompletedTask;
    }

    public StopWaiting Stop() => new(Task.CompletedTask);
}
