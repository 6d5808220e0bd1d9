/*
 * Code-behind for the device selection window, which loads its markup and takes a presenter as the
 * data context for its bindings.
 */
using Avalonia.Controls;
using BrariTix.Infrastructure.Adapters.Presenters;

namespace BrariTix.Infrastructure.Details.Views;

/// <summary>
/// Окно выбора устройства конфигуратора для импорта.
/// </summary>
public partial class ConfiguratorDeviceSelectionWindow : Window
{
    public ConfiguratorDeviceSelectionWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Инициализирует окно со ссылкой на презентер.
    /// </summary>
    public ConfiguratorDeviceSelectionWindow(ConfiguratorDeviceSelectionPresenter presenter) : this()
    {
        // The markup is already loaded through this(), so the Devices, SelectedItem, OnCancel
        // and OnImport bindings resolve against this presenter.
        DataContext = presenter;
    }
}
