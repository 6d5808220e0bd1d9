/*
 * Exposes the editor's document dock as a message-driven agent. The constructor gathers document
 * factories from plugins and extensions into one table keyed by document URN, then registers one
 * handler per message type. An open request first looks for an existing tab and activates it
 * through the dock's Factory. Only when no tab is found does it look up a factory and create an
 * editor. Two close message types share one helper that finds a tab by Id and closes it normally
 * or by force, and the ask handler answers with the modified tabs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Application.Messages.DocumentDock;
using Application.Messages;
using AgentModel;
using AgentModel.Contract;
using Dock.Model.Core;
using EditorModule.MessageSystem;
using FunctionalProgramming;
using BrariTix.Infrastructure.Properties;
using UniformResourceName;
using static FunctionalProgramming.Prelude;
using CloseDocument = Application.Messages.DocumentDock.CloseDocument;

namespace BrariTix.Infrastructure.Adapters
{
    internal sealed class DocumentDockAgent : BaseReplyAgent
    {
        private readonly CustomDocumentDock _documentDock;
        private readonly Dictionary<Urn, IDocumentFactoryV2> _documentFactories;

        public DocumentDockAgent(IAgent<Exception> errorHandler,
                                 TaskScheduler taskScheduler,
                                 IAgent<LogMessage> logAgent,
                                 CustomDocumentDock documentDock,
                                 IEnumerable<PluginCompositionRoot> plugins,
                                 IEnumerable<ExtensionPluginCompositionRoot> extensions) : base(
            errorHandler,
            logAgent,
            taskScheduler)
        {
            _documentDock = documentDock;
            // ToDictionary throws ArgumentException if two plugins or extensions expose the same
            // DocumentUrn, so duplicate factories stop the agent from being constructed.
            _documentFactories = plugins.SelectMany(item => item.GetDocumentFactoryV2())
                                        .Concat(extensions.SelectMany(item => item.GetDocumentFactory()))
                                        .ToDictionary(item => item.DocumentUrn);
            RegisterHandler<CloseAllDocuments>(Handle);
            RegisterHandler<CustomDocumentDock.CloseDocument>(Handle);
            RegisterHandler<ActivateOrOpenTab>(Handle);
            RegisterAskHandler<GetAllUnsavedTabs, FList<TabData>>(HandleAsk);
            RegisterHandler<CustomDocumentDock.ActivateOrOpenSupportingTab>(Handle);
            // This is the Application.Messages.DocumentDock close message, aliased at the top, not
            // the dock's nested CloseDocument; both reach the same helper.
            RegisterHandler<CloseDocument>(Handle);
        }

        /// <summary>
        /// If no visible tab has the URN, a factory for that URN must exist, or an
        /// InvalidOperationException naming the URN's namespace identifier is thrown. The editor is
        /// then created with Guid.Empty as its id rather than a project component id.
        /// </summary>
        private Task Handle(CustomDocumentDock.ActivateOrOpenSupportingTab c)
        {
            // Only visible tabs are searched, and they are matched by URN rather than by instance
            // id, so the first visible tab with that URN is reused.
            return _documentDock.VisibleDockables.AsOption()
                                .Map(list => list.OfType<TabDocument>().FirstOrDefault(item => item.DocumentUrn == c.DocumentUrn))
                                .Match(
                                    openedDocument =>
                                    {
                                        _documentDock.Factory!.SetActiveDockable(openedDocument);
                                        return Task.CompletedTask;
                                    },
                                    () => Some(c.DocumentUrn)
                                         .Bind(documentUrn => _documentFactories.GetValueOrNone(documentUrn))
                                         .ThrowIfNone(() => new InvalidOperationException(string.Format(Resources.ExtensionNotFound,
                                                                                              c.DocumentUrn.NamespaceIdentifier.Value)))
                                         .Tap(factory => _documentDock.CreateEditor(factory, Guid.Empty)));
        }

        private FList<TabData> HandleAsk(GetAllUnsavedTabs c)
        {
            // An empty document list answers with an empty list; otherwise only TabDocuments
            // whose IsModified is true contribute their UniqueId, URN and title. Floated and
            // split-off tabs are among the documents.
            return _documentDock.GetAllDocuments().ToList().AsOption()
                                .Where(list => list.Count > 0)
                                .Match(list =>
                                       {
                                           // Each match is added with AddFirst, so the answer
                                           // lists modified tabs in the reverse of their dock
                                           // order.
                                           return list.OfType<TabDocument>()
                                                      .Aggregate(FList<TabData>.Empty,
                                                                 (result, document) => document.IsModified()
                                                                     ? result.AddFirst(new TabData(document.UniqueId,
                                                                                           document.DocumentUrn,
                                                                                           document.Title))
                                                                     : result);
                                       },
                                       () => FList<TabData>.Empty);
        }

        private Task Handle(ActivateOrOpenTab c)
        {
            // This searches all documents, not just visible ones, and matches on the project
            // component id. When nothing matches, OnFailure fires if no factory is registered for
            // the URN or if CreateEditor yields nothing; every other case ends in OnSuccess.
            return _documentDock.GetAllDocuments()
                                .FirstOrDefault(item => Equals(item.UniqueId, c.ProjectComponentUId))
                                .AsOption()
                                .Tap(openedDocument =>
                                {
                                    _documentDock.Factory!.SetActiveDockable(openedDocument);
                                })
                                .Tap(_ => c.OnSuccess(Unit.Default))
                                .IfNone(() => _documentFactories.GetValueOrNone(c.DocumentUrn)
                                        .Bind(factory => _documentDock.CreateEditor(factory, c.ProjectComponentUId))
                                        .Match(_ => c.OnSuccess(Unit.Default), () => c.OnFailure()));
        }

        private void Handle(CloseAllDocuments c)
        {
            _documentDock.GetAllDocuments().ToList().AsOption()
                         .Tap(list =>
                         {
                             // A Factory that is not an IDockFactory throws
                             // InvalidOperationException. The list is copied with ToArray first,
                             // so force-closing tabs does not change the collection being
                             // iterated.
                             _documentDock.Factory.AsOption<IDockFactory>()
                                          .ThrowIfNone<InvalidOperationException>()
                                          .Tap(f => list.ToArray().ForEach(f.ForceCloseTabDocument));
                         });
        }

        private void Handle(CustomDocumentDock.CloseDocument closeDocument)
        {
            CloseDocument(closeDocument.DocumentId, closeDocument.ForceClose);
        }

        private void Handle(CloseDocument command)
        {
            CloseDocument(command.DocumentId, command.ForceClose);
        }

        private void CloseDocument(string documentId, bool forceClose)
        {
            _documentDock.GetAllDocuments()
                         .AsOption()
                         .Map(list => list.FirstOrDefault(dock =>
                         {
                             // Ids are matched ignoring case, so a request for "DOC1" closes a tab
                             // whose Id is "doc1".
                             return string.Equals(dock.Id, documentId, StringComparison.OrdinalIgnoreCase);
                         }))
                         .Tap(dockable =>
                         {
                             _documentDock.Factory.AsOption().ThrowIfNone<InvalidOperationException>()
                                          .Tap(factory =>
                                          {
                                              // When forceClose is true, the helper goes through
                                              // IDockFactory.ForceCloseTabDocument and throws
                                              // InvalidOperationException if the factory is not
                                              // one; when false, it uses the general
                                              // CloseDockable.
                                              Some()
                                                 .Where(_ => forceClose)
                                                 .Match(_ =>
                                                        {
                                                            factory.AsOption<IDockFactory>().ThrowIfNone<InvalidOperationException>().Tap(f => f.ForceCloseTabDocument(dockable));
                                                        },
                                                        () => factory.CloseDockable(dockable));
                                          });
                         });
        }
    }
}
