/*
 * Stand-in for the editor module's end point on the message bus: opens a component's document as a
 * tab of the document dock, ends the scenario whose tab was brought forward, and saves a tab when
 * the plug-ins' or extensions' bridge is asked to.
 */
using AgentModel.Contract;
using Application.Messages;
using EditorModule.MessageSystem;
using MessageBus;
using ProjectTree.Messages.Events;

namespace BrariTix.Infrastructure.Stubs.Backend;

internal sealed class StandInEditorEndPoint : MessageEndPoint
{
    public StandInEditorEndPoint(Func<IAgent> documentDock, StandInEditors editors)
    {
        RegisterCommandHandler<PluginsBridge.Messages.Commands.SaveComponentCommand>(async c =>
            await c.Header.ResultChannel!.Send(new PluginsBridge.Messages.CommandResults.SaveComponentResult(!await editors.Save(c.ComponentUId))));
        RegisterCommandHandler<ExtensionsBridge.Messages.Commands.SaveComponentCommand>(async c =>
            await c.ResultChannel.Send(new ExtensionsBridge.Messages.CommandResults.SaveComponentResult(!await editors.Save(c.ComponentUId))));
        RegisterCommandHandler<OpenDocument>(c =>
            documentDock().Send(new ActivateOrOpenTab(c.ComponentUId, c.PluginUrn, _ => Task.CompletedTask)));
        RegisterEventHandler<DocumentTabActived>(ev =>
        {
            ev.Header.Complete();
            return Task.CompletedTask;
        });
    }
}
