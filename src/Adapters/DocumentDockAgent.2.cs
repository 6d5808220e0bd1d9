/*
 * Routes dock messages to a document dock: it opens or activates editor tabs, closes one tab or
 * all of them, and reports which tabs are modified. The constructor builds two factory lookups and
 * registers one handler per message type with the base reply agent. Plugin factories are keyed by
 * full document URN, and extension factories by the URN's namespace identifier. Both open handlers
 * first search the dock's visible dockables for an existing TabDocument and activate it, and
 * create an editor only when none matches. The close handlers need the dock's factory and throw
 * InvalidOperationException when it is missing or is not an IDockFactory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AgentModel;
using AgentModel.Contract;
using Application.Messages;
using Dock.Model.Core;
using Dock.Model.Mvvm.Core;
using EditorModule.MessageSystem;
using FunctionalProgramming;
using BrariTix.Infrastructure.Adapters;
using UniformResourceName;

// ReSharper disable UnusedVariable
#pragma warning disable IDE0060, S1144

namespace BrariTix.Infrastructure.Adapters
{
    internal sealed class DocumentDockAgent : BaseReplyAgent
    {
        private readonly CustomDocumentDock _documentDock;
        private readonly Dictionary<Urn, IDocumentFactoryV2> _plugins;
        private readonly Dictionary<Nid, IDocumentFactoryV2> _extensions;

        public DocumentDockAgent
            (IAgent<Exception> errorHandler,
                TaskScheduler taskScheduler,
                IAgent<LogMessage> logAgent,
                CustomDocumentDock documentDock,
                IEnumerable<PluginCompositionRoot> plugins,
                IEnumerable<ExtensionPluginCompositionRoot> extensions)
            : base(errorHandler, taskScheduler, logAgent)
        {
            _documentDock = documentDock;
            // ToDictionary throws if two plugin factories share a DocumentUrn, so duplicates make
            // construction fail.
            _plugins = plugins
                .SelectMany(item => item.GetDocumentFactory().Cast<IDocumentFactoryV2>())
                .ToDictionary(item => item.DocumentUrn, item => item);
            // Two extension factories in the same namespace identifier also make ToDictionary
            // throw, even if their full URNs differ.
            _extensions = extensions
                .SelectMany(item => item.GetDocumentFactory())
                .ToDictionary(item => item.DocumentUrn.NamespaceIdentifier, item => item);
            RegisterHandler<CloseAllDocuments>(Handle);
            RegisterHandler<CustomDocumentDock.CloseDocument>(Handle);
            RegisterHandler<CustomDocumentDock.ActivateOrOpenTab>(Handle);
            // This is the one request/reply handler; the others only react to messages.
            RegisterAskHandler<DocumentDock.GetAllUnsavedTabs, FList<TabData>>(HandleAsk);
            RegisterHandler<CustomDocumentDock.ActivateOrOpenServiceTab>(Handle);
        }

        /// <summary>
        /// Service tabs are matched by DocumentUrn rather than by unique id, so an open tab with
        /// the same URN is reused.
        /// </summary>
        private Task Handle(CustomDocumentDock.ActivateOrOpenServiceTab c)
        {
            return _documentDock
                .VisibleDockables.AsOption()
                .Map(list => list
                    .OfType<TabDocument>()
                    .FirstOrDefault(item => item.DocumentUrn == c.DocumentUrn))
                .Match
                (openedDocument =>
                    {
                        _documentDock.Factory.SetActiveDockable(openedDocument);
                        return Task.CompletedTask;
                    },
                    () =>
                    {
                        // An unknown namespace throws from inside the handler rather than
                        // returning a faulted task.
                        var readonlyEditor = Prelude
                            .Some(c.DocumentUrn)
                            .Bind(documentUrn => _extensions.GetValueOrNone(documentUrn.NamespaceIdentifier))
                            .IfNone(() => throw new InvalidOperationException(string.Format(Properties.Resources.ExtensionNotFound, c.DocumentUrn.NamespaceIdentifier)));
                        // Guid.Empty is passed as the component id because a service tab is not
                        // tied to a project component.
                        return readonlyEditor.Tap(editor => _documentDock.CreateEditor(editor, Guid.Empty));
                    }
                );
        }

        /// <summary>
        /// Builds the reply from modified tabs only. AddFirst prepends, so the result is in reverse
        /// dock order: modified tabs A then B yield [B, A].
        /// </summary>
        private FList<TabData> HandleAsk(DocumentDock.GetAllUnsavedTabs a)
        {
            var visibleDockables = _documentDock.VisibleDockables.AsOption();
            // An empty dockable list takes the same path as a null one and returns FList.Empty.
            visibleDockables = visibleDockables.Where(list => list.Count > 0);
            return visibleDockables
                .Match(
                    list => list
                        .OfType<TabDocument>()
                        .Aggregate(FList<TabData>.Empty, (result, document) => document.IsModified()
                            ? result.AddFirst(new TabData(document.UniqueId, document.DocumentUrn, document.Title))
                            : result), () => FList<TabData>.Empty);
        }


        /// <summary>
        /// Regular tabs are matched by UniqueId against ProjectComponentUId, so one URN can have
        /// several tabs, one per component.
        /// </summary>
        private Task Handle(CustomDocumentDock.ActivateOrOpenTab c)
        {
            return  _documentDock
                .VisibleDockables.AsOption()
                .Map(list => list
                    .OfType<TabDocument>()
                    .FirstOrDefault(item => Equals(item.UniqueId, c.ProjectComponentUId)))
                .Match
                (openedDocument =>
                    {
                        _documentDock.Factory.SetActiveDockable(openedDocument);
                        return Task.CompletedTask;
                    },
                    () =>
                    {
                        var editorFactory = Prelude
                            .Some(c.DocumentUrn)
                            .Map(documentUrn => _plugins.GetValueOrDefault(documentUrn));
                        // Unlike the service-tab path, a missing editor factory is reported as a
                        // faulted task instead of being thrown.
                        return editorFactory.Match(editor => _documentDock.CreateEditor(editor, c.ProjectComponentUId),
                            () => Task.FromException(new InvalidOperationException(string.Format(Properties.Resources.EditorNotFound, c.DocumentUrn))));
                    }
                );
        }
        
        /// <summary>
        /// Force-closes every visible dockable without going through CloseDockable.
        /// </summary>
        private void Handle(CloseAllDocuments a)
        {
            (_documentDock.VisibleDockables.AsOption()).Tap(list =>
            {
                _documentDock.Factory.AsOption().Match(factory => factory
                    .AsOption<IDockFactory>()
                    .Tap(f => list
                        .ToArray()
                        .ForEach(f.ForceCloseTabDocument))
                    .OrElse(() => throw new InvalidOperationException()),
                    () => throw new InvalidOperationException());
            });
        }
        
        /// <summary>
        /// Finds the target by Id, ignoring case. With ForceClose it uses
        /// IDockFactory.ForceCloseTabDocument; otherwise it uses the factory's normal
        /// CloseDockable.
        /// </summary>
        private void Handle(CustomDocumentDock.CloseDocument closeDocument)
        {
            _documentDock
                .VisibleDockables.AsOption()
                .Map(list => list.FirstOrDefault(dock => string.Equals(dock.Id, closeDocument.DocumentId, StringComparison.OrdinalIgnoreCase)))
                .Tap(dockable => 
                    _documentDock.Factory.AsOption().Match(factory => 
                        Prelude.Some()
                            .Where(_ => closeDocument.ForceClose)
                            .Tap(_ => factory.AsOption<IDockFactory>()
                                .Tap(f => f.ForceCloseTabDocument(dockable))
                                .OrElse(() => throw new InvalidOperationException()))
                            .OrElse(() => Prelude.Some()
                                .Tap(_ => factory.CloseDockable(dockable))),
                        () => throw new InvalidOperationException()));
        }
    }
}
