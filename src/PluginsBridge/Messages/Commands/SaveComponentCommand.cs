/*
 * Asks the plug-ins bridge to save a component's editor; the answer goes through the header.
 */
using MessageBus;
using MessageBus.MessageHeaders;
using PluginsBridge.Messages.CommandResults;
using UniformResourceName;

namespace PluginsBridge.Messages.Commands;

public sealed class SaveComponentCommand : Command
{
    public SaveComponentCommand(Guid componentUId, Urn documentUrn, ResultHeader<SaveComponentResult> header)
    {
        ComponentUId = componentUId;
        DocumentUrn = documentUrn;
        Header = header;
    }

    public Guid ComponentUId { get; }
    public Urn DocumentUrn { get; }
    public ResultHeader<SaveComponentResult> Header { get; }
}
