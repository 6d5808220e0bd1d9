/*
 * Stand-ins for what the project tree talks to outside the tree: the editor module on the message
 * bus (opens a component's document as a tab of the document dock, and ends the scenario whose
 * tab was brought forward).
 */
using AgentModel.Contract;
using Application.Messages;
using EditorModule.MessageSystem;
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
