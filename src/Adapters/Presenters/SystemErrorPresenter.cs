/*
 * View model for an error dialog. Its commands open the application's log folder through the
 * platform launcher, open a support web page, or close the dialog. Launch failures are caught and
 * forwarded to the error-handling agent rather than thrown. OK only raises the close request that
 * the view acts on.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia.Platform.Storage;
using AgentModel.Contract;
using AgentModel.Messages;
using CommunityToolkit.Mvvm.Input;
using FunctionalProgramming;
using BrariTix.Infrastructure.Adapters.Messages;

namespace BrariTix.Infrastructure.Adapters.Presenters;

[SuppressMessage("Style", "IDE0058:Expression value is never used")]
public sealed class SystemErrorPresenter
{
    private static readonly Uri SupportUri = new("https://vendor-support.example/contact_form");

    #region Constructors

    public SystemErrorPresenter(IStorageProvider storageProvider, ILauncher launcher, IAgent<Exception> errorHandler)
    {
        _storageProvider = storageProvider;
        _launcher = launcher;
        _errorHandler = errorHandler;

        SupportCommand = new AsyncRelayCommand(HandleOpenSupport);
        OpenLogsFolderCommand = new AsyncRelayCommand(HandleOpenLogs);
        OkCommand = new RelayCommand(() =>
            {
                // Unit is passed because the close request carries no result.
                CloseViewCommand.Execute(Unit.Default);
            });
    }

    #endregion

    #region Handlers

    private Task HandleOpenLogs()
    {
        // Converts the user app-data path to an absolute path and asks the storage provider for
        // that folder. If no folder is found, nothing is launched. The folder is handed to Using
        // around the launch call, and Ignore discards the launch result.
        return Prelude.TryCatch(() =>
            _storageProvider.TryGetFolderFromPathAsync(new(Path.GetFullPath(PathExtensions.UserAppDataPath))).AsOption()
                .Tap(folder =>
                    folder.Using(f => _launcher.LaunchFileAsync(f)).Ignore()))
        .OnFailure(async ex => { await _errorHandler.Send(ex); });
    }

    private async Task HandleOpenSupport()
    {
        // A failed launch is sent to the error agent instead of being rethrown, so the command
        // completes normally.
        await Prelude.TryCatch(async () =>
            await _launcher.LaunchUriAsync(SupportUri))
        .OnFailure(async ex => { await _errorHandler.Send(ex); });
    }

    #endregion

    #region Commands

    public ICommand SupportCommand { get; }

    public ICommand OpenLogsFolderCommand { get; }

    public ICommand OkCommand { get; }

    public CloseViewRequest<Unit> CloseViewCommand { get; } = new();

    #endregion

    #region Private fields

    private readonly IStorageProvider _storageProvider;
    private readonly ILauncher _launcher;
    private readonly IAgent<Exception> _errorHandler;

    #endregion
}
