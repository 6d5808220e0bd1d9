/*
 * A message that carries an Avalonia storage provider together with the sending agent. A handler
 * can show a file picker and reply to that same sender.
 */
using Avalonia.Platform.Storage;
using AgentModel.Contract;

namespace BrariTix.Infrastructure.Adapters.Messages;

public class ShowOpenFileView
{
	public IStorageProvider StorageProvider { get; }
	public IAgent Sender { get; }
	public ShowOpenFileView(IStorageProvider storageProvider, IAgent sender)
	{
		Sender = sender;
		StorageProvider = storageProvider;
	}
}
