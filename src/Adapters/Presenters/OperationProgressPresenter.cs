/*
 * Holds the progress view model for one operation, built from its id and message, together with
 * the close request that dismisses the progress view.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using FunctionalProgramming;
using BrariTix.Infrastructure.Adapters.ViewModels;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public sealed class OperationProgressPresenter : ObservableObject
{
    public CloseViewRequest<Unit> CloseViewCommand { get; }    
    public OperationProgressViewModel ViewModel { get; }

    /// <summary>
    /// This constructor leaves ViewModel and CloseViewCommand null.
    /// </summary>
    public OperationProgressPresenter() { }

    public OperationProgressPresenter(Guid operationId, string message)
    {
        ViewModel = new OperationProgressViewModel(operationId, message);
        CloseViewCommand = new CloseViewRequest<Unit>();
    }
}
