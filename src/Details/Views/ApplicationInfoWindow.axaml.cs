/*
 * Code-behind for the about window: loads its markup, and the second constructor sets a presenter
 * as the source for its bindings.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using BrariTix.Infrastructure.Adapters.Presenters;

namespace BrariTix.Infrastructure.Details.Views;

public partial class ApplicationInfoWindow : Window
{
    public ApplicationInfoWindow()
    {
        InitializeComponent();
    }

    public ApplicationInfoWindow(ApplicationInfoPresenter presenter)
        : this()
    {
        // Set after this() has loaded the markup; the OnCancel and ViewModel bindings read from
        // this presenter, whose close request closes the window.
        DataContext = presenter;
        this.WhenOpened(() => presenter.CloseViewCommand.Register(result => Close(result)));
    }
}
