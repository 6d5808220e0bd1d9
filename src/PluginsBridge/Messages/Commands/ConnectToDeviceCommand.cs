/*
 * Asks the plug-ins bridge to connect to the device with the given connection settings.
 */
using MessageBus;
using UniformResourceName;

namespace PluginsBridge.Messages.Commands;

public sealed class ConnectToDeviceCommand : Command
{
    public ConnectToDeviceCommand(Guid connectionSettingsUId, Urn editorPluginName)
    {
        ConnectionSettingsUId = connectionSettingsUId;
        EditorPluginName = editorPluginName;
    }

    public Guid ConnectionSettingsUId { get; }
    public Urn EditorPluginName { get; }
}
