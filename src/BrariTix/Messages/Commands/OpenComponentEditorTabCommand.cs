/*
 * Asks for the editor tab of a component; the answer goes through the header.
 */
using BrariTix.Messages.CommandResults;
using MessageBus;
using MessageBus.MessageHeaders;
using UniformResourceName;

namespace BrariTix.Messages.Commands;

public sealed class OpenComponentEditorTabCommand : Command
{
    public OpenComponentEditorTabCommand(Guid projectComponentUId, Urn pluginUrn, ResultHeader<OpenComponentEditorTabResult> header)
    {
        ProjectComponentUId = projectComponentUId;
        PluginUrn = pluginUrn;
        Header = header;
    }

    public Guid ProjectComponentUId { get; }
    public Urn PluginUrn { get; }
    public ResultHeader<OpenComponentEditorTabResult> Header { get; }
}
