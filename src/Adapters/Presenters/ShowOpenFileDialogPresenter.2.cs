/*
 * An agent that answers ShowOpenFileView messages. It shows an open-file dialog on the supplied
 * storage provider and sends the chosen path back to that message's sender as ProjectFileSelected.
 */
using AgentModel;
using AgentModel.Contract;
using Application.Messages;
using BrariTix.Infrastructure.Adapters.Messages;
using BrariTix.Infrastructure.Properties;
using System;
using System.Threading.Tasks;

namespace BrariTix.Infrastructure.Adapters.Presenters;

internal class ShowOpenFileDialogPresenter : BaseAgent
{
	/// <summary>
	/// FromCurrentSynchronizationContext throws InvalidOperationException when the constructing
	/// thread has no synchronization context.
	/// </summary>
	public ShowOpenFileDialogPresenter(IShowOpenFileDialog showOpenFileDialog, IAgent<Exception> errorHandler)
		: base(errorHandler, null, TaskScheduler.FromCurrentSynchronizationContext())
	{
		_showOpenFileDialog = showOpenFileDialog;
		RegisterHandler<ShowOpenFileView>(HandleShowOpenFileView);
	}

	#region Methods

	private async Task HandleShowOpenFileView(ShowOpenFileView c)
	{
		// An OperationCanceledException from the dialog or from the send is swallowed, so no reply
		// is sent. Other exceptions propagate.
		try
		{
			string selectedFile = await _showOpenFileDialog.Show(c.StorageProvider);
			await c.Sender.Send(new ProjectFileSelected(selectedFile));
		}
		catch (OperationCanceledException)
		{
		}
	}

	#endregion

	#region Fields

	private readonly IShowOpenFileDialog _showOpenFileDialog;

	#endregion
}
