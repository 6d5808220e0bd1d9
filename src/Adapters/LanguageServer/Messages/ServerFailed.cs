/* The language server could not be started or exited without being asked: the runner tells the proxy so. */
using LanguageServerProxy.Messages;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages;

internal sealed record ServerFailed(Exception Exception) : ILanguageServerMessage;
