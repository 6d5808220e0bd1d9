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
    private readonly Dictionary<ChannelLocation, string> _registeredEditors = [];

    public LanguageServerGateway(IAgent<ILanguageServerMessage> languageServer)
    {
        _languageServer = languageServer;
        _createUri = Memoization.Memoize<ChannelLocation, string>(CreateUriPath);
    }

    public Task<ImmutableArray<CompletionItem>> GetCompletion(ChannelLocation channelLocation, string allInputText,
        uint position)
    {
        return _registeredEditors.GetValueOrDefault(channelLocation).AsOption()
            .Match(fileName => Prelude.Some(fileName).Tap(_ => _languageServer.Send(new SourceCodeChangedV2
            {
                Content = allInputText,
                Uri = fileName
            })), () => Prelude.Some(_createUri(channelLocation)).Tap(fileName => _languageServer.Send(
                new ProgramOpenedV2(
                    allInputText,
                    fileName,
                    "st-inline"
                ))).Tap(fileName => _registeredEditors.Add(channelLocation, fileName))
        ).Map(fileName => (fileName, new TaskCompletionSource<ImmutableArray<global::LanguageServerProxy.Messages.Completion.CompletionItem>>(TaskCreationOptions.RunContinuationsAsynchronously)))
            .Tap(tuple =>
                Prelude.TryCatch(() =>
                        {
                            return Prelude.Some(GetCorrectOffsetWithLastCharacter(position, allInputText))
                                .Tap(charInfo => _languageServer.Send(new RequestCompletionListV2(charInfo.Item1,
                                    0, charInfo.Item2,
                                    tuple.fileName,
                                    items =>
                                    {
                                        return TaskEx.Return(Prelude.Some(items).Tap(_ =>
                                        {
                                            tuple.Item2.SetResult(items);
                                        }));
                                    },
                                    exception => tuple.Item2.TrySetException(exception))));
                        })
                    .MatchError(exception => TaskEx.Return(Prelude.Some(Unit.Default).Tap(_ =>
                        {
                            tuple.Item2.SetException(exception);
                        })))
            )
            .Match(tuple => tuple.Item2.Task.Select(items => items.Select(Translator.From).ToImmutableArray()),
                () => throw new InvalidOperationException());
    }

    public void Reset()
    {
        foreach (var fileName in _registeredEditors.Values)
        {
            _languageServer.Send(new ProgramClosedV2(fileName));
        }

        _registeredEditors.Clear();
    }

    private static string CreateUriPath(ChannelLocation location)
    {
        return $"altacomponent:/{location.ComponentId}/{location.ComponentName}/io_channels/{location.ChannelId}";
    }

    private static (uint, char) GetCorrectOffsetWithLastCharacter(uint position, string allInputText)
    {
        if (position <= allInputText.Length)
        {
            return (position, position == 0 ? '\0' : allInputText[(int)position - 1]);
        }

        return ((uint)allInputText.Length, '\0');
    }
}
