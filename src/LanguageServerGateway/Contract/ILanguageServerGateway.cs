/* The language server as the editors use it: completion for a channel's text, and forgetting every channel when a new project starts. */
using System.Collections.Immutable;
using EditorModule.MessageSystem;

namespace LanguageServerGateway.Contract;

public interface ILanguageServerGateway
{
    Task<ImmutableArray<CompletionItem>> GetCompletion(ChannelLocation channelLocation, string allInputText, uint position);

    void Reset();
}
