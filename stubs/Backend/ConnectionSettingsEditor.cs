/*
 * Stand-in for the connection-settings editor plug-in: opens a tab for the device's connection
 * settings that shows the device address the program talks to (the Device setting, as the device
 * stand-in bound it). The project stand-in's scenarios name its URN for the device they announce.
 */
using Dock.Model.Core;
using EditorModule.MessageSystem;
using UniformResourceName;

namespace BrariTix.Infrastructure.Stubs.Backend;

internal sealed class ConnectionSettingsEditor(StandInDevice device) : PluginCompositionRoot, IDocumentFactoryV2
{
    public static readonly Urn Urn = new(new Nid("device"), "connection_settings");

    public Urn DocumentUrn => Urn;

    public override IEnumerable<IDocumentFactoryV2> GetDocumentFactoryV2() => [this];

    public Task<IDockable?> CreateDocument(Guid componentUId)
    {
        EditorTab.AddTemplate();
        return Task.FromResult<IDockable?>(new EditorTab(componentUId, "Connection settings", "Device address: " + device.Address, true) { DocumentUrn = Urn });
    }
}
