/*
 * Asks the extensions bridge to save an extension's editor; the answer goes to the channel.
 */
using ExtensionsBridge.Messages.CommandResults;
using MessageBus;
using MessageBus.MessageHeaders;
using UniformResourceName;

namespace ExtensionsBridge.Messages.Commands;

public sealed class SaveComponentCommand : Command
{
    public SaveComponentCommand(IResultChannel<SaveComponentResult> resultChannel, Nid namespaceIdentifier, Guid componentUId)
    {
        ResultChannel = resultChannel;
        NamespaceIdentifier = namespaceIdentifier;
        ComponentUId = componentUId;
    }

    public IResultChannel<SaveComponentResult> ResultChannel { get; }
    public Nid NamespaceIdentifier { get; }
    public Guid ComponentUId { get; }
}
