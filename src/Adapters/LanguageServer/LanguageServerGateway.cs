/*
 * Relays editor completion requests to a language-server agent as messages and hands back the
 * suggestions as a task. Each channel location is given a URI and kept in a registry. A location's
 * first request sends a program-opened message and later ones send a source-changed message, both
 * carrying the full text. A completion request follows, and its callbacks complete a
 * TaskCompletionSource whose items are translated into editor items. Reset closes every registered
 * URI and empties the registry, so the next request for any location opens it again.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using AgentModel.Contract;
using EditorModule.MessageSystem;
using FunctionalProgramming;
using LanguageServerProxy.Messages;
using LanguageServerProxy.Messages.Completion;
using LanguageServerGateway.Contract;
using CompletionItem = EditorModule.MessageSystem.CompletionItem;

namespace BrariTix.Infrastructure.Adapters.LanguageServer;

internal sealed class LanguageServerGateway : ILanguageServerGateway
{
    private readonly IAgent<ILanguageServerMessage> _languageServer;
    private readonly Func<ChannelLocation, string> _createUri;
    /// <summary>
    /// Holds the URI already opened on the language server for each channel location; whether an
    /// entry exists decides between sending an open or a change message.
    /// </summary>
    private readonly Dictionary<ChannelLocation, string> _registeredEditors = [];

    public LanguageServerGateway(IAgent<ILanguageServerMessage> languageServer)
    {
        _languageServer = languageServer;
        // Wraps CreateUriPath with the Memoization helper, so URIs are produced through it rather
        // than built directly.
        _createUri = Memoization.Memoize<ChannelLocation, string>(CreateUriPath);
    }

    public Task<ImmutableArray<CompletionItem>> GetCompletion(ChannelLocation channelLocation, string allInputText,
        uint position)
    {
        // A stored URI resends the whole text as a change. Otherwise a new URI is built and sent
        // in a ProgramOpenedV2 with "st-inline", then registered. Add runs only when the lookup
        // found nothing, so it does not meet an existing key.
        return _registeredEditors.GetValueOrDefault(channelLocation).AsOption()
            .Match(uri => Prelude.Some(uri).Tap(_ => _languageServer.Send(new SourceCodeChangedV2
            {
                Content = allInputText,
                Uri = uri
            })), () => Prelude.Some(_createUri(channelLocation)).Tap(uri => _languageServer.Send(
                new ProgramOpenedV2(
                    allInputText,
                    uri,
                    "st-inline"
                ))).Tap(uri => _registeredEditors.Add(channelLocation, uri))
        ).Map(uri => (uri, completion: new TaskCompletionSource<ImmutableArray<global::LanguageServerProxy.Messages.Completion.CompletionItem>>(TaskCreationOptions.RunContinuationsAsynchronously)))
            .Tap(tuple =>
                Prelude.TryCatch(() =>
                        {
                            // The offset and preceding character come from the clamped position.
                            // An exception thrown while computing them or sending the request is
                            // caught below and faults the returned task instead of escaping
                            // GetCompletion.
                            return Prelude.Some(GetCorrectOffsetWithLastCharacter(position, allInputText))
                                .Tap(charInfo => _languageServer.Send(new RequestCompletionListV2(charInfo.Offset,
                                    0, charInfo.LastCharacter,
                                    tuple.uri,
                                    items =>
                                    {
                                        return TaskEx.Return(Prelude.Some(items).Tap(_ =>
                                        {
                                            // Completes the task the caller awaits with the
                                            // server's raw items; the error callback below uses
                                            // TrySetException instead.
                                            tuple.completion.SetResult(items);
                                        }));
                                    },
                                    exception => tuple.completion.TrySetException(exception))));
                        })
                    .MatchError(exception => TaskEx.Return(Prelude.Some(Unit.Default).Tap(_ =>
                        {
                            // Faults the awaited task with the exception raised while building or
                            // sending the completion request.
                            tuple.completion.SetException(exception);
                        })))
            )
            .Match(tuple => tuple.completion.Task.Select(items => items.Select(Translator.From).ToImmutableArray()),
                () => throw new InvalidOperationException());
    }

    /// <summary>
    /// Sends ProgramClosedV2 for each registered URI before clearing the registry; clearing first
    /// would leave nothing to close.
    /// </summary>
    public void Reset()
    {
        foreach (var uri in _registeredEditors.Values)
        {
            _languageServer.Send(new ProgramClosedV2(uri));
        }

        _registeredEditors.Clear();
    }

    /// <summary>
    /// Example: ComponentId 7, ComponentName "Main", ChannelId 3 gives
    /// "altacomponent:/7/Main/io_channels/3".
    /// </summary>
    private static string CreateUriPath(ChannelLocation location)
    {
        return $"altacomponent:/{location.ComponentId}/{location.ComponentName}/io_channels/{location.ChannelId}";
    }

    /// <summary>
    /// Example with "abc": position 2 gives (2, 'b'), position 0 gives (0, '\0'), and position 10
    /// is clamped to (3, '\0'), not to the last character.
    /// </summary>
    private static (uint Offset, char LastCharacter) GetCorrectOffsetWithLastCharacter(uint position, string allInputText)
    {
        if (position <= allInputText.Length)
        {
            return (position, position == 0 ? '\0' : allInputText[(int)position - 1]);
        }

        return ((uint)allInputText.Length, '\0');
    }
}
