/*
 * Name and version of a protocol participant, used here for both client info and server info. The
 * JsonConstructor attribute lets the serializer build an instance from the name and version fields
 * when reading a reply.
 */
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    internal sealed class EndPointInfo
    {
        [JsonInclude]
        [JsonPropertyName("name")]
        internal string Name { get; }

        [JsonInclude]
        [JsonPropertyName("version")]
        internal string Version { get; }

        [JsonConstructor]
        internal EndPointInfo(string name, string version)
        {
            Name = name;
            Version = version;
        }
    }
}
