/*
 * Runs a language server process and talks to it with the JSON-RPC messages of the Language Server
 * Protocol, turning the program's editor messages into initialize, didOpen, didChange, didClose,
 * completion and semantic token traffic. Messages reach this agent through Post or Self and are
 * handled by type. Until the server answers the initialize request, other messages are stashed and
 * then replayed. Each request takes the next id from _requestId, and its response callback waits
 * under that id until a ResponseMessage with the same id arrives. Stop resets this state, and
 * ServerFailed stops the server, fails waiting callers and publishes LanguageServerFailedEvent.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using AgentModel;
using AgentModel.Contract;
using FunctionalProgramming;
using LanguageServerProxy.Messages;
using LanguageServerProxy.Messages.Completion;
using BrariTix.Infrastructure.Adapters.LanguageServer.Messages;
using BrariTix.Infrastructure.Details;
using BrariTix.Messages.Events;
using MessageBus;
using CompletionItem = LanguageServerProxy.Messages.Completion.CompletionItem;

namespace BrariTix.Infrastructure.Adapters.LanguageServer;
#nullable disable

internal class LanguageServerProxy : BaseAgent<ILanguageServerMessage>, ISyncAgent<ILanguageServerMessage>
{
    private readonly IAgent<Exception> _errorHandler;
    private readonly IRunLanguageServerProcess _runLanguageServerProcess;
    private readonly ISyncAgent<ILanguageServerMessage> _syncAgent;
    /// <summary>
    /// Version of each open document by URI. Having a key is what marks a document as opened. The
    /// value starts at 0 on didOpen and rises by one for each change.
    /// </summary>
    private readonly Dictionary<string, int> _documentVersions = new();
    /// <summary>
    /// Response callbacks keyed by request id. An entry is removed once its response has been
    /// handled, and Stop clears them all.
    /// </summary>
    private readonly Dictionary<int, Func<ResponseMessage, Task>> _requestActions = new();
    /// <summary>
    /// Failure callbacks, only for requests that supplied one, under the same ids as
    /// _requestActions. ServerFailed invokes them all.
    /// </summary>
    private readonly Dictionary<int, Action<Exception>> _requestFailures = new();
    private readonly IMessageBus _messageBus;
    /// <summary>
    /// Holds messages that arrive before initialization. Stop replaces it with an empty stash.
    /// </summary>
    private MessageStash<ILanguageServerMessage> _messageStash;
    private Option<ILanguageServerProcess> _languageServerProcess = Prelude.None;
    /// <summary>
    /// Id for the next request. It goes up after each use and Stop resets it to 0, so the
    /// initialize request of each new process uses id 0.
    /// </summary>
    private int _requestId;
    /// <summary>
    /// Memoized, so each root path is formatted once. Stop replaces it with a fresh cache.
    /// </summary>
    private Func<string, string> _createUri;
    private bool _isInitialized;
    /// <summary>
    /// Filled from the completion options in the initialize response. It stays empty if the server
    /// lists none.
    /// </summary>
    private ImmutableArray<string> _completionTriggerCharacters = ImmutableArray<string>.Empty;
    /// <summary>
    /// First failure recorded by ServerFailed. Once set it stays set in this class. Later failures
    /// are then not reported again, and messages that arrive before initialization are failed or
    /// dropped instead of stashed.
    /// </summary>
    private Exception _failure;

    public LanguageServerProxy(IAgent<Exception> errorHandler,
        IAgent<LogMessage> logAgent,
        IRunLanguageServerProcess runLanguageServerProcess,
        IMessageBus messageBus)
        : base(errorHandler, logAgent)
    {
        _errorHandler = errorHandler;
        _runLanguageServerProcess = runLanguageServerProcess;
        _messageBus = messageBus;
        // Post goes through this synchronous agent, which forwards each message to Self.Send, so
        // posted messages are handled by this agent like any other.
        _syncAgent = Agent.StartSync<ILanguageServerMessage>(
            Name,
            message => Self.Send(message),
            errorHandler.Send,
            logAgent.Send);

        _createUri = Memoization.Memoize<string, string>(CreateUriPath);
        _messageStash = new MessageStash<ILanguageServerMessage>();

        // Responses, notifications and failures are registered on their own, apart from the
        // general ILanguageServerMessage dispatcher.
        RegisterHandler<ResponseMessage>(Handle);
        RegisterHandler<NotificationMessage>(Handle);
        RegisterHandler<ServerFailed>(Handle);
        RegisterHandler<ILanguageServerMessage>(Handle);
    }

    /// <summary>
    /// Before initialization the message goes to HandleBeforeInitialize. Once the initialize
    /// response has been handled, the message is dispatched by its concrete type. A type with no
    /// case throws NotSupportedException, and a second Initialize throws because a process already
    /// exists.
    /// </summary>
    private Task Handle(ILanguageServerMessage message)
    {
        return Prelude
            .Some(_isInitialized)
            .Where(isInitialized => isInitialized)
            .IfNone(() => HandleBeforeInitialize(message))
            .Tap(_ => message switch
            {
                Initialize initialize => Handle(initialize),
                SourceCodeChangedV2 changed => Handle(changed),
                ProgramOpenedV2 opened => Handle(opened),
                ProgramClosedV2 closed => Handle(closed),
                StopV2 stopV2 => Handle(stopV2),
                Stop stop => Handle(stop),
                RequestCompletionListV2 request => Handle(request),
                _ => throw new NotSupportedException()
            });
    }

    /// <summary>
    /// Finds the callback by response id; an unknown id throws InvalidOperationException. An
    /// exception from the callback goes to the error handler. The finally block removes the
    /// callback and any failure callback, so each id is answered once.
    /// </summary>
    private Task Handle(ResponseMessage response)
    {
        return _requestActions.GetValueOrDefault(response.Id).AsOption()
            .OrElse(() => throw new InvalidOperationException())
            .Tap(action => Prelude.TryCatch(() => action.Invoke(response))
                .OnFailure(exception => _errorHandler.Send(exception))
                .Finally(() =>
                {
                    _requestActions.Remove(response.Id);
                    _requestFailures.Remove(response.Id);
                }))
            .Ignore();
    }

    private Task HandleBeforeInitialize(ILanguageServerMessage message)
    {
        // Initialize starts the server, and the stop messages run at once. After a failure, a
        // completion request is failed at once with the stored exception and other messages are
        // dropped. Otherwise the message waits in the stash until the initialize response replays
        // it.
        return message switch
        {
            Initialize initialize => Start(initialize),
            StopV2 stopV2 => Handle(stopV2),
            Stop stop => Handle(stop),
            RequestCompletionListV2 request when _failure != null => Prelude.Some(request).Tap(r => r.OnFailed?.Invoke(_failure)).AsTask(),
            _ when _failure != null => Task.CompletedTask,
            _ => Prelude.Some(message).Tap(mes => _messageStash.Stash(mes)).AsTask()
        };
    }

    /// <summary>A server that cannot be started fails as one that exits does.</summary>
    private async Task Start(Initialize initialize)
    {
        try
        {
            await Handle(initialize);
        }
        catch (Exception exception)
        {
            await Self.Send(new ServerFailed(exception));
        }
    }

    /// <summary>
    /// Drops the process, its documents and requests as Stop does, fails the callers that wait
    /// for an answer (and those that ask later) and tells the bus; a second failure is not told again.
    /// </summary>
    private async Task Handle(ServerFailed failed)
    {
        if (_failure != null)
        {
            return;
        }

        _failure = failed.Exception;
        // Copied before Stop clears _requestFailures, so the waiting callers can still be failed
        // afterwards.
        var waiting = _requestFailures.Values.ToList();
        // Kept because Stop may replace the stash. When replayed with _failure set,
        // HandleBeforeInitialize fails its completion requests and drops the rest.
        var stashed = _messageStash;
        await Handle(new Stop());
        waiting.ForEach(fail => fail(_failure));
        await stashed.UnstashAllTo(Self);
        await _messageBus.Send(new LanguageServerFailedEvent(_failure.Message, "Language server"));
    }

    /// <summary>
    /// Throws InvalidOperationException if a process is already running. Otherwise it starts one
    /// that posts back to Self, sends the initialize request and stores the process. _isInitialized
    /// stays false until the response arrives.
    /// </summary>
    private Task Handle(Initialize c)
    {
        return _languageServerProcess
            .Match<Task<Option<ILanguageServerProcess>>>(
                _ => throw new InvalidOperationException(),
                () =>
                {
                    // The callback is registered under the id the request is about to use, before
                    // the request is sent.
                    Option<ILanguageServerProcess> serverProcess = Prelude
                        .Some(_runLanguageServerProcess.Run(Self))
                        .Tap(_ => _requestActions.Add(_requestId, HandleInitializeResponse(c.OnInitialized)));

                    return serverProcess
                        .Tap(process => process.SendMessage(new RequestMessage(
                            _requestId++,
                            "initialize",
                            new InitializeParams(
                                Environment.ProcessId,
                                _createUri(c.StFilesRootPath),
                                new ClientCapabilities(
                                    new TextDocumentClientCapabilities(
                                        new CompletionClientCapabilities(
                                            new CompletionItemCapabilities(
                                                null,
                                                true,
                                                null,
                                                null,
                                                true,
                                                true)),
                                        new TextDocumentSyncClientCapabilities(false, false, false, false),
                                        new SemanticTokensClientCapabilities(
                                            new Requests(true),
                                            c.TokenTypes,
                                            ImmutableArray<string>.Empty,
                                            ImmutableArray<string>.Empty,
                                            false))),
                                new EndPointInfo("AltaIDE", "1.0.0")))))
                        .Tap(process => _languageServerProcess = Prelude.Some(process));
                })
            .Ignore();
    }

    /// <summary>
    /// Builds the callback for the initialize response. With a non-null result it sends the
    /// initialized notification, marks the proxy initialized and replays the stash. It then reads
    /// the server capabilities: it stores the completion trigger characters and, if the server
    /// gives a semantic token legend, passes its token types and modifiers to onInitialized. A null
    /// result or no running process throws InvalidOperationException.
    /// </summary>
    private Func<ResponseMessage, Task> HandleInitializeResponse(
        Func<(ImmutableArray<string> SemanticTokenTypes, ImmutableArray<string> TokenModifiers), Task> onInitialized)
    {
        return response =>
        {
            return _languageServerProcess
                .Match(
                    process =>
                    {
                        return response.Result.AsOption()
                            .Tap(_ => process.SendMessage(new NotificationMessage("initialized", null)))
                            .Tap(_ => _isInitialized = true)
                            .Tap(_ => _messageStash.UnstashAllTo(Self))
                            .Map(result => result.ToString())
                            .Map(Deserialize<InitializeResult>)
                            .Map(result => result.ServerCapabilities)
                            .Tap(capabilities =>
                            {
                                capabilities.CompletionProvider.AsOption().Tap(options =>
                                    _completionTriggerCharacters =
                                        options.TriggerCharacters ?? ImmutableArray<string>.Empty);
                            })
                            .Map(capabilities => capabilities.SemanticTokens.AsOption()
                                .Map(options => options.Legend)
                                .Map(legend => (legend.TokenTypes, legend.TokenModifiers))
                                .Tap(onInitialized))
                            .OrElse(() => throw new InvalidOperationException())
                            .Ignore();
                    },
                    () => throw new InvalidOperationException());
        };
    }

    /// <summary>
    /// Throws InvalidOperationException if no process is running or the document was never opened.
    /// Otherwise it raises the version and sends the whole content as one change. For example, a
    /// document opened at version 0 is sent as version 1 on its first change. If the message names
    /// a sender, a full semantic tokens request follows, and the sender gets the tokens as
    /// RedrawHighlight.
    /// </summary>
    private Task Handle(SourceCodeChangedV2 c)
    {
        Option<ILanguageServerProcess> lsProcess =
            _languageServerProcess.IfNone(() => throw new InvalidOperationException());

        Option<ILanguageServerProcess> openedLsProcess =
            lsProcess.IfNone(() => throw new InvalidOperationException())
                .Where(_ => _documentVersions.ContainsKey(c.Uri));

        Option<ILanguageServerProcess> withUpdatedVersion = openedLsProcess
            .IfNone(() => throw new InvalidOperationException())
            .Tap(_ => _documentVersions[c.Uri] += 1);

        return withUpdatedVersion
            .Tap(process => process.SendMessage(new NotificationMessage(
                "textDocument/didChange",
                new DidChangeTextDocumentParams(
                    new VersionedTextDocumentIdentifier(c.Uri, _documentVersions[c.Uri]),
                    ImmutableArray.Create(new TextDocumentContentChangeEvent(c.Content))))))
            .Where(_ => c.SenderV2 != null)
            .Tap(process => SendRequest(
                process,
                new RequestMessage(
                    _requestId++,
                    "textDocument/semanticTokens/full",
                    new SemanticTokensParams(
                        new TextDocumentIdentifier(c.Uri))),
                HandleSemanticTokensResponse(c.SenderV2 ?? throw new InvalidOperationException())))
            .Ignore();
    }

    /// <summary>
    /// StopV2 is converted to Stop and handled as one, then OnStopped is called.
    /// </summary>
    private Task Handle(StopV2 c)
    {
        return Prelude.Some(c)
            .Map<StopV2, Stop>(v2 => v2)
            .Tap(Handle)
            .Tap(_ => c.OnStopped())
            .Ignore();
    }

    /// <summary>
    /// Does nothing when no process is running. Otherwise it clears the per-process state, resets
    /// request ids to 0 and the URI cache, stops the process and returns to the uninitialized state
    /// with an empty stash, so a later Initialize starts afresh.
    /// </summary>
    private Task Handle(Stop c)
    {
        return _languageServerProcess
            .Tap(_ => _createUri = Memoization.Memoize<string, string>(CreateUriPath))
            .Tap(_ => _languageServerProcess = Prelude.None)
            .Tap(_ => _requestActions.Clear())
            .Tap(_ => _requestFailures.Clear())
            .Tap(_ => _requestId = 0)
            .Tap(_ => _documentVersions.Clear())
            .Tap(process => process.Stop())
            .Tap(process => _isInitialized = false)
            .Tap(process => _messageStash = new MessageStash<ILanguageServerMessage>())
            .Ignore();
    }

    /// <summary>
    /// Throws InvalidOperationException if no process is running or the URI is already open.
    /// Otherwise it records version 0 and sends didOpen with the content and language id.
    /// </summary>
    private Task Handle(ProgramOpenedV2 c)
    {
        Option<(ILanguageServerProcess Process, int Version)> processWithVersion = _languageServerProcess
            .IfNone(() => throw new InvalidOperationException())
            .Where(_ => !_documentVersions.ContainsKey(c.Uri))
            .IfNone(() => throw new InvalidOperationException())
            .Map(process => (process, 0));

        return processWithVersion
            .Tap(tuple => _documentVersions.Add(c.Uri, tuple.Version))
            .Tap(tuple => tuple.Process.SendMessage(new NotificationMessage(
                "textDocument/didOpen",
                new DidOpenTextDocumentParams(
                    new TextDocumentItem(c.Uri, tuple.Version, c.Content, c.LanguageId)))))
            .Ignore();
    }

    private Task Handle(ProgramClosedV2 c)
    {
        // With no process this does nothing. Otherwise it drops the version, if any, and sends
        // didClose even for a URI that was never opened.
        return _languageServerProcess.Match(
            process =>
            {
                return Prelude.Some(c.Uri)
                    .Tap(fileUri => _documentVersions.Remove(fileUri))
                    .Tap(fileUri => process.SendMessage(new NotificationMessage(
                        "textDocument/didClose",
                        new DidCloseTextDocumentParams(new TextDocumentIdentifier(fileUri)))));
            },
            () => Task.CompletedTask);
    }

    /// <summary>
    /// Throws InvalidOperationException if no process runs. For example, with trigger characters
    /// [".", ":"], a '.' before the caret gives TriggerCharacter with ".", while 'a' gives Invoked
    /// with no character. OnFailed is registered so that ServerFailed can fail this request.
    /// </summary>
    private Task Handle(RequestCompletionListV2 c)
    {
        return _languageServerProcess.Match(
            process =>
            {
                Option<CompletionContext> completionContext = Prelude
                    .Some(c.LastCharacterBeforeCaret.ToString())
                    .Map(symbolBeforeCaret =>
                        _completionTriggerCharacters
                            .Contains(symbolBeforeCaret, StringComparer.Ordinal)
                            ? new CompletionContext(
                                CompletionTriggerKind.TriggerCharacter,
                                symbolBeforeCaret)
                            : new CompletionContext(
                                CompletionTriggerKind.Invoked,
                                null));

                return completionContext.Tap(context =>
                    SendRequest(
                        process,
                        new RequestMessage(
                            _requestId++,
                            "textDocument/completion",
                            new CompletionParams(
                                new TextDocumentIdentifier(c.Uri),
                                new Messages.Position { Line = c.LineNumber, Character = c.Offset },
                                context)),
                        HandleCompletionResponse(c.OnCompletionReceived),
                        c.OnFailed));
            },
            () => throw new InvalidOperationException())
            .Ignore();
    }

    /// <summary>
    /// A null result calls nothing. Otherwise the JSON is read as a CompletionList, and each item
    /// is translated before onCompletionReceived gets the items.
    /// </summary>
    private static Func<ResponseMessage, Task> HandleCompletionResponse(
        Func<ImmutableArray<CompletionItem>, Task> onCompletionReceived)
    {
        return response =>
        {
            return response.Result.AsOption()
                .Map(result => result.ToString())
                .Map(Deserialize<CompletionList>)
                .Tap(completion => onCompletionReceived(
                    completion.Items
                        .Select(Translator.From)
                        .ToImmutableArray()));
        };
    }

    /// <summary>
    /// Server notifications are accepted and ignored.
    /// </summary>
    private Task Handle(NotificationMessage notification)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Unlike completion, a null result throws InvalidOperationException here. The decoded tokens
    /// go to redrawAgent as one RedrawHighlight.
    /// </summary>
    private static Func<ResponseMessage, Task> HandleSemanticTokensResponse(IAgent redrawAgent)
    {
        return response =>
        {
            return response.Result.AsOption()
                .Map(result => result.ToString())
                .OrElse(() => throw new InvalidOperationException())
                .Map(Deserialize<SemanticTokens>)
                .Tap(tokens => redrawAgent.Send(
                    new RedrawHighlight(AggregateTokens(tokens.Tokens))))
                .Ignore();
        };
    }

    /// <summary>
    /// Also throws when the JSON deserializes to null, such as the literal null, so callers never
    /// get a null result.
    /// </summary>
    private static TResult Deserialize<TResult>(string result)
    {
        TResult deserialized = JsonSerializer.Deserialize<TResult>(result);
        if (deserialized == null)
        {
            throw new InvalidOperationException();
        }

        return deserialized;
    }

    private static string CreateUriPath(string fileName)
    {
        return $"file:///{fileName}";
    }

    private static ImmutableArray<SemanticToken> AggregateTokens(uint[] tokens)
    {
        FList<SemanticToken> list = FList<SemanticToken>.Empty;
        uint line = 0;
        uint startChar = 0;
        for (int i = 0; i < tokens.Length; i++)
        {
            line += tokens[i];
            // A nonzero line delta means a new line, so the start column counts from 0 again.
            if (tokens[i] > 0)
            {
                startChar = 0;
            }

            // Each ++i steps to the next field of the group, so the loop's own i++ lands on the
            // next group's line delta.
            startChar += tokens[++i];
            list = list.AddFirst(new SemanticToken(
                line,
                startChar,
                tokens[++i],
                tokens[++i],
                tokens[++i]));
        }

        return list.ToImmutableArray();
    }

    /// <summary>
    /// Registers the callbacks under the message id before sending, so they are in place when the
    /// response is handled. A repeated id makes Dictionary.Add throw.
    /// </summary>
    private Task SendRequest(
        ILanguageServerProcess process,
        RequestMessage message,
        Func<ResponseMessage, Task> handleResponseAction,
        Action<Exception> onFailed = null)
    {
        _requestActions.Add(message.Id, handleResponseAction);
        if (onFailed != null)
        {
            _requestFailures.Add(message.Id, onFailed);
        }

        return process.SendMessage(message);
    }

    /// <summary>
    /// Public entry point; messages posted here reach the handlers above through _syncAgent.
    /// </summary>
    public void Post(ILanguageServerMessage message) => _syncAgent.Post(message);
}
