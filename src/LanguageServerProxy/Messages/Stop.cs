/* Stops the language server and forgets its documents and requests. */
namespace LanguageServerProxy.Messages;

public class Stop : ILanguageServerMessage
{
}
