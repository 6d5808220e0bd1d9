/*
 * Agent that answers ShowOpenFileView requests by showing a file-open dialog and sending the
 * chosen path back to the requester as ProjectFileSelected. Handlers run on the scheduler captured
 * at construction, so the agent must be created where a synchronization context exists.
 */
using System;
using System.Threading.Tasks;
using AgentModel;
using AgentModel.Contract;
using Application.Messages;
using BrariTix.Infrastructure.Adapters.Messages;

namespace BrariTix.Infrastructure.Adapters.Presenters;

internal class ShowOpenFileDialogPresenter : BaseAgent
{
    #region Private fields

    private readonly IShowOpenFileDialog _showOpenFileDialog;

    #endregion

    #region Constructors

    public ShowOpenFileDialogPresenter(IShowOpenFileDialog showOpenFileDialog, IAgent<Exception> errorHandler)
        : base(errorHandler, scheduler: TaskScheduler.FromCurrentSynchronizationContext())
    {
        _showOpenFileDialog = showOpenFileDialog;

        RegisterHandler<ShowOpenFileView>(HandleShowOpenFileView);
    }

    #endregion

    #region Handlers

    private async Task HandleShowOpenFileView(ShowOpenFileView c)
    {
        // A cancelled dialog surfaces as OperationCanceledException and is swallowed, so no reply
        // is sent. Other exceptions are not caught here.
        try
        {
            var projectPath = await _showOpenFileDialog.Show(c.StorageProvider, c.FilePickerFileType);
            await c.Sender.Send(new ProjectFileSelected(projectPath));
        }
        catch (OperationCanceledException) { }
    }

    #endregion
}
