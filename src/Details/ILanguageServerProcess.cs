/* A running language server: sends it a JSON-RPC message, and stops it. */
namespace BrariTix.Infrastructure.Details;

internal interface ILanguageServerProcess
{
    Task SendMessage(object message);

    void Stop();
}
