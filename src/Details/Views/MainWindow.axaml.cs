/*
 * The main window: its data context is the main presenter. It shows the presenter's dialogs
 * (new-project wizard, message box, about window, operation progress) and notifications when the
 * presenter asks, hands the window's closing to the presenter's close command, and runs the menu
 * entries that call the presenter directly.
 */
using Avalonia.Controls;
using Avalonia.Controls.Notifications;
using Avalonia.Interactivity;
using BrariTix.Infrastructure.Adapters.Presenters;
using BrariTix.Infrastructure.Adapters.ViewModels.NewProject;
using FunctionalProgramming;
using MsBox.Avalonia.Enums;

namespace BrariTix.Infrastructure.Details.Views;

public partial class MainWindow : Window
{
    private readonly MainPresenter? _presenter;

    public MainWindow()
    {
        InitializeComponent();
    }

    public MainWindow(MainPresenter presenter, DockFactory dockFactory, MessageBoxPresenter messageBoxPresenter) : this()
    {
        _presenter = presenter;
        DockControl.Factory = dockFactory;
        DataContext = presenter;
        var notifications = new WindowNotificationManager(this) { Position = NotificationPosition.BottomRight, MaxItems = 4 };

        this.WhenOpened(() => presenter.ProjectCreationView.Register(p => new NewProjectWindow(p, messageBoxPresenter).ShowActivatedDialog<NewProjectViewModel>(this)));
        this.WhenOpened(() => presenter.MessageView.Register(async message => ToAnswer(await messageBoxPresenter.ShowMessage(message, this))));
        this.WhenOpened(() => presenter.ApplicationInfoView.Register(p => new ApplicationInfoWindow(p).ShowActivatedDialog<Unit>(this)));
        this.WhenOpened(() => presenter.OperationProgressView.Register(p => new OperationProgressWindow(p).ShowActivatedDialog<Unit>(this)));
        this.WhenOpened(() => presenter.CloseViewCommand.Register(_ => Close()));
        this.WhenOpened(() => presenter.NotifyMessage.Register(notifications.Show));
        this.WhenOpened(() => presenter.UpdatesNotifyMessage.Register(p =>
            notifications.Show(new YesNoNotificationView { DataContext = p }, p.NotificationType, p.Expiration)));

        Loaded += (_, _) => presenter.OnLoaded();
        Closing += (_, e) => presenter.CloseCommand.Execute(e);
    }

    /// <summary>Yes and OK answer true, No false, and a box closed any other way null.</summary>
    private static bool? ToAnswer(ButtonResult result) => result switch
    {
        ButtonResult.Yes or ButtonResult.Ok => true,
        ButtonResult.No => false,
        _ => null
    };

    private void OnExit(object? sender, RoutedEventArgs e) => Close();

    private void OnLightTheme(object? sender, RoutedEventArgs e) => _presenter?.OnSwitchToLightTheme();

    private void OnDarkTheme(object? sender, RoutedEventArgs e) => _presenter?.OnSwitchToDarkTheme();

    private void OnHelp(object? sender, RoutedEventArgs e) => _presenter?.OnOpenHelp(this);

    private void OnAbout(object? sender, RoutedEventArgs e) => _presenter?.OnShowApplicationWindow();

    private void OnAddDeviceFromConfigurator(object? sender, RoutedEventArgs e) => _presenter?.OnAddDeviceFromConfigurator();

    private void OnAddDeviceViaServiceButton(object? sender, RoutedEventArgs e) => _presenter?.OnAddDeviceViaServiceButton();

    private void OnAddOfflineConfiguratorDevice(object? sender, RoutedEventArgs e) => _presenter?.OnAddOfflineConfiguratorDevice();
}
