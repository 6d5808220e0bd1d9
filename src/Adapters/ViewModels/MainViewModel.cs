/*
 * The main window's state: title, title bar, connection status and the online indicators.
 */
using Application;

namespace BrariTix.Infrastructure.Adapters.ViewModels;

/// <summary>
/// Plain state holder; every setter goes through the base class's SetProperty so bindings learn of
/// changes.
/// </summary>
public sealed class MainViewModel : ViewModelBase
{
    /// <summary>
    /// Strings start empty rather than null, so bindings to Title and DeviceIpAddress have text
    /// before the first update.
    /// </summary>
    private string _title = string.Empty;
    private bool _isTitleBarVisible;
    private bool _hasUpdates;
    /// <summary>
    /// Holds the enum's default value until something sets it.
    /// </summary>
    private ConnectionStatus _connectionStatus;
    private string _deviceIpAddress = string.Empty;
    private bool _isForcedVariablesExist;
    private bool _isPreparedValuesExist;
    /// <summary>
    /// The three breakpoint flags are separate fields; nothing here keeps IsBreakpointsExist in
    /// step with the enabled and disabled flags, so whoever sets them must keep them consistent.
    /// </summary>
    private bool _isBreakpointsExist;
    private bool _isDisabledBreakpointsExist;
    private bool _isEnabledBreakpointsExist;

    public string Title { get => _title; set => SetProperty(ref _title, value); }
    public bool IsTitleBarVisible { get => _isTitleBarVisible; set => SetProperty(ref _isTitleBarVisible, value); }
    public bool HasUpdates { get => _hasUpdates; set => SetProperty(ref _hasUpdates, value); }
    public ConnectionStatus ConnectionStatus { get => _connectionStatus; set => SetProperty(ref _connectionStatus, value); }
    public string DeviceIpAddress { get => _deviceIpAddress; set => SetProperty(ref _deviceIpAddress, value); }
    public bool IsForcedVariablesExist { get => _isForcedVariablesExist; set => SetProperty(ref _isForcedVariablesExist, value); }
    public bool IsPreparedValuesExist { get => _isPreparedValuesExist; set => SetProperty(ref _isPreparedValuesExist, value); }
    public bool IsBreakpointsExist { get => _isBreakpointsExist; set => SetProperty(ref _isBreakpointsExist, value); }
    public bool IsDisabledBreakpointsExist { get => _isDisabledBreakpointsExist; set => SetProperty(ref _isDisabledBreakpointsExist, value); }
    public bool IsEnabledBreakpointsExist { get => _isEnabledBreakpointsExist; set => SetProperty(ref _isEnabledBreakpointsExist, value); }
}
