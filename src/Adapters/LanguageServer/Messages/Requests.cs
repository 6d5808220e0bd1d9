using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    internal sealed class Requests
    {
        internal bool? Full { get; }

        internal Requests(bool? full)
        {
            Full = full;
        }
    }
}
