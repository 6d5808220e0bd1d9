/*
 * Wraps a document dock as a message-driven agent: the constructor builds an inner
 * DocumentDockAgent from the error and log agents, the plugins, the extensions and this dock
 * itself, and Send, Ask, Stop and Name all pass through to it. The nested classes are immutable
 * messages that ask to activate or open a tab, open a service tab, or close a document by id.
 * CreateEditor asks a factory for a document and shows it in this dock.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AgentModel.Contract;
using Application;
using Dock.Model.Mvvm.Controls;
using EditorModule.MessageSystem;

namespace BrariTix.Infrastructure.Adapters;

public class CustomDocumentDock : DocumentDock, IReplyAgent
{
    private readonly DocumentDockAgent _self;

    public CustomDocumentDock(
        IAgent<Exception> errorHandler, 
        IAgent<LogMessage> logAgent,
        IEnumerable<PluginCompositionRoot> plugins,
        IEnumerable<ExtensionPluginCompositionRoot> extensions)
    {
        // TaskScheduler.FromCurrentSynchronizationContext throws when the calling thread has no
        // synchronization context, so the dock has to be constructed on a thread that has one,
        // such as the UI thread.
        _self = new DocumentDockAgent(error: errorHandler, scheduler: TaskScheduler.FromCurrentSynchronizationContext(), log: logAgent, this, plugins, extensions);
    }

    internal sealed class ActivateOrOpenTab
    {
        public ActivateOrOpenTab(Guid projectComponentUId, UniformResourceName.Urn documentUrn, IAgent? sender = null)
        {
            ProjectComponentUId = projectComponentUId;
            DocumentUrn = documentUrn;
            Sender = sender;
        }

        public Guid ProjectComponentUId { get; }

        public UniformResourceName.Urn DocumentUrn { get; }

        public IAgent? Sender { get; }
    }

    internal async Task CreateEditor(IDocumentFactoryV2 documentFactory, Guid componentUId)
    {
        var document = await documentFactory.CreateDocument(componentUId);
        // A null document means nothing is added and the call simply completes.
        if (document == null)
        {
            return;
        }

        // The document is added first so it is among this dock's dockables before it is made
        // active and given focus.
        Factory.AddDockable(this, document);
        Factory.SetActiveDockable(document);
        Factory.SetFocusedDockable(this, document);
    }

    internal sealed class ActivateOrOpenServiceTab
    {
        public ActivateOrOpenServiceTab(UniformResourceName.Urn documentUrn, IAgent? sender = null)
        {
            DocumentUrn = documentUrn;
            Sender = sender;
        }

        public UniformResourceName.Urn DocumentUrn { get; }

        public IAgent? Sender { get; }
    }

    internal sealed class CloseDocument
    {
        /// <summary>
        /// Unless the caller passes true, ForceClose is false.
        /// </summary>
        public CloseDocument(string documentId, bool forceClose = false)
        {
            DocumentId = documentId;
            ForceClose = forceClose;
        }

        public string DocumentId { get; }

        public bool ForceClose { get; }
    }
    /// <summary>
    /// Every IReplyAgent member hands off to the inner agent, so its messages and replies go
    /// through that agent.
    /// </summary>
    public Task Send(object message) => _self.Send(message);

    public StopWaiting Stop() => _self.Stop();

    public string Name => _self.Name;

    public Task<TResult> Ask<TResult>(object message) => _self.Ask<TResult>(message);
}
