/*
 * Shows the error window's markup and uses the given presenter as the binding source for its
 * close, support and logs commands.
 */
using Avalonia.Controls;
using BrariTix.Infrastructure.Adapters.Presenters;
using FunctionalProgramming;

namespace BrariTix.Infrastructure.Details.Views;

public partial class SystemErrorView : Window
{
    public SystemErrorView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Chains to the parameterless constructor, so the markup is loaded before the data context is
    /// set.
    /// </summary>
    public SystemErrorView(
        SystemErrorPresenter presenter) : this()
    {
        DataContext = presenter;
        this.WhenOpened(() => presenter.CloseViewCommand.Register(_ => Close()));
    }
}
