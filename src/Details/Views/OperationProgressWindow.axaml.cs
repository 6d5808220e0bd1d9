/*
 * The progress window of a long operation: shows its message until the presenter's close request
 * closes it. The user cannot close it.
 */
using Avalonia.Controls;
using BrariTix.Infrastructure.Adapters.Presenters;
using FunctionalProgramming;

namespace BrariTix.Infrastructure.Details.Views;

public partial class OperationProgressWindow : Window
{
    private bool _closedByPresenter;

    public OperationProgressWindow()
    {
        InitializeComponent();
    }

    public OperationProgressWindow(OperationProgressPresenter presenter) : this()
    {
        DataContext = presenter;
        this.WhenOpened(() => presenter.CloseViewCommand.Register(result =>
        {
            _closedByPresenter = true;
            Close(result);
        }));
        Closing += (_, e) => e.Cancel = !_closedByPresenter && e.CloseReason == WindowCloseReason.WindowClosing;
    }
}
