/* Starts the language server; its responses and notifications go to the given agent. */
using AgentModel.Contract;
using LanguageServerProxy.Messages;

namespace BrariTix.Infrastructure.Details;

internal interface IRunLanguageServerProcess
{
    ILanguageServerProcess Run(IAgent<ILanguageServerMessage> proxy);
}
