/* A message the language-server proxy handles: the commands it is sent and what the server answers. */
namespace LanguageServerProxy.Messages;

public interface ILanguageServerMessage
{
}
