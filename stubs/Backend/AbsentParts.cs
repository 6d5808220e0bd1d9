/*
 * Stand-ins for parts that other issues bring in, used only while those parts are not bound: the
 * project tree presenter's agent (writes each message it gets to the log) and the language-server
 * gateway (offers no completion).
 */
using System.Collections.Immutable;
using AgentModel.Contract;
using EditorModule.MessageSystem;
using LanguageServerGateway.Contract;

namespace BrariTix.Infrastructure.Stubs.Backend;

internal sealed class AbsentPartAgent(string name, IAgent<LogMessage> log) : IAgent
{
    public string? Name => name;

    public Task Send(object message) => log.Send(new LogMessage("{Part} is not joined yet; {Message} was dropped.", name, message.GetType().Name));

    public StopWaiting Stop() => new(Task.CompletedTask);
}

internal sealed class AbsentLanguageServerGateway : ILanguageServerGateway
{
    public Task<ImmutableArray<CompletionItem>> GetCompletion(ChannelLocation channelLocation, string allInputText, uint position) =>
        Task.FromResult(ImmutableArray<CompletionItem>.Empty);

    public void Reset()
    {
    }
}
