/*
 * Bundles what a file picker needs: the storage provider to open it with, the file type filter to
 * offer, and the agent that receives the resulting ProjectFileSelected.
 */
using Application.Messages;
using AgentModel.Contract;
using Avalonia.Platform.Storage;

namespace BrariTix.Infrastructure.Adapters.Messages
{
	public class ShowOpenFileView
	{
		public ShowOpenFileView(IStorageProvider storageProvider, IAgent<ProjectFileSelected> sender,
			FilePickerFileType filePickerFileType)
		{
			Sender = sender;
			FilePickerFileType = filePickerFileType;
			StorageProvider = storageProvider;
		}

		public IStorageProvider StorageProvider { get; }

		public IAgent<ProjectFileSelected> Sender { get; }
		/// <summary>
		/// This property is internal, so only this assembly reads the filter.
		/// </summary>
		internal FilePickerFileType FilePickerFileType { get; }
	}
}
