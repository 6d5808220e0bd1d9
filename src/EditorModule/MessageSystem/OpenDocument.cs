/*
 * Asks the editor module to open a component's document in its editor plug-in.
 */
using MessageBus;
using UniformResourceName;

namespace EditorModule.MessageSystem;

public sealed class OpenDocument : Command
{
    public OpenDocument(string name, Urn pluginUrn, Guid componentUId)
    {
        Name = name;
        PluginUrn = pluginUrn;
        ComponentUId = componentUId;
    }

    public string Name { get; }
    public Urn PluginUrn { get; }
    public Guid ComponentUId { get; }
}
