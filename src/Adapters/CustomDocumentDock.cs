/*
 * A document dock that also works as a message agent. Send, Ask, Stop and Name are forwarded to a
 * DocumentDockAgent created in the constructor. Editor documents from a factory are added here and
 * made active and focused. Tab documents are gathered from this dock's layout and from floating windows.
 * Nested message classes describe close and activate-or-open requests.
 */
using Serilog;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dock.Model.Controls;
using Dock.Model.Core;
using Dock.Model.Mvvm.Controls;
using EditorModule.MessageSystem;
using FunctionalProgramming;
using UniformResourceName;
using AgentModel.Contract;
using static FunctionalProgramming.Prelude;

namespace BrariTix.Infrastructure.Adapters
{
    public class CustomDocumentDock : DocumentDock, IReplyAgent, IAgent
    {
        private readonly DocumentDockAgent _self;

        public CustomDocumentDock(
            IAgent<Exception> errorHandler,
            IAgent<LogMessage> logAgent,
            IEnumerable<PluginCompositionRoot> plugins,
            IEnumerable<ExtensionPluginCompositionRoot> extensions)
        {
            // FromCurrentSynchronizationContext throws when the current thread has no
            // synchronization context, so this constructor must run on such a thread, typically
            // the UI thread.
            _self = new DocumentDockAgent(
                errorHandler,
                TaskScheduler.FromCurrentSynchronizationContext(),
                logAgent,
                this,
                plugins,
                extensions);

            // An empty string is shown when the dock holds no documents.
            EmptyContent = string.Empty;
        }

        internal async Task<Option<TabDocument>> CreateEditor(
            IDocumentFactoryV2 documentFactory,
            Guid componentUId)
        {
            var document =
                await documentFactory.CreateDocument(componentUId);

            // A null result or any result that is not a TabDocument returns None, and the dock is
            // left unchanged.
            if (document is not TabDocument editor)
            {
                return None;
            }

            // The editor is added before it is made active and focused, so both calls find it
            // among this dock's dockables.
            Factory.AddDockable(this, editor);
            Factory.SetActiveDockable(editor);
            Factory.SetFocusedDockable(this, editor);

            return editor;
        }

        internal FList<TabDocument> GetFloatingDocuments()
        {
            // A missing factory gives an empty list; windows without a layout add nothing. Each
            // window's layout is searched recursively for visible tab documents, and the
            // per-window lists are flattened into one.
            return Factory
                .AsOption()
                .Map(factory => factory.FindRoot(this, _ => true))
                .Map(root => root.Windows?.ToFList())
                .Map(list => list.Choose(window => window.Layout.AsOption().Map(root => root.GetAllVisibleDockables().OfType<TabDocument>().ToFList())))
                .Map(dockables => dockables.SelectMany(list => list))
                .GetOrElse(FList.Empty);
        }

        internal FList<TabDocument> GetAllDocuments()
        {
            // The whole layout this dock sits in is searched through its nested docks, so a tab
            // split off into a new document dock counts too, and they are combined with the
            // floating documents.
            return GetFloatingDocuments().AddRangeFirst(
                ((IDock?)Factory?.FindRoot(this, _ => true) ?? this).GetAllVisibleDockables().OfType<TabDocument>().ToFList());
        }

        /// <summary>
        /// Every agent member delegates to the inner agent.
        /// </summary>
        public Task Send(object message) => _self.Send(message);

        public StopWaiting Stop() => _self.Stop();

        public string? Name => _self.Name;

        public Task<TResult> Ask<TResult>(object message) => _self.Ask<TResult>(message);

        /// <summary>
        /// ForceClose defaults to false when not given.
        /// </summary>
        internal sealed class CloseDocument
        {
            public CloseDocument(string documentId, bool forceClose = false)
            {
                DocumentId = documentId;
                ForceClose = forceClose;
            }

            public string DocumentId { get; }
            public bool ForceClose { get; }
        }

        internal sealed class ActivateOrOpenSupportingTab
        {
            /// <summary>
            /// Sender is optional and stays null when omitted.
            /// </summary>
            public ActivateOrOpenSupportingTab(Urn documentUrn, IAgent? sender = null)
            {
                DocumentUrn = documentUrn;
                Sender = sender;
            }

            public Urn DocumentUrn { get; }
            public IAgent? Sender { get; }
        }
    }
}
