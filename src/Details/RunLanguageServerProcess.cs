/*
 * Starts the language server named by the settings, with its standard streams redirected. With
 * the --lspLog switch the server is asked to write its own log beside the program's logs and
 * every message in either direction goes to the program's log.
 */
using System.Diagnostics;
using System.Text;
using AgentModel.Contract;
using BrariTix.Infrastructure.Adapters;
using BrariTix.Infrastructure.Settings;
using LanguageServerProxy.Messages;

namespace BrariTix.Infrastructure.Details;

/// <summary>
/// Checks that the server file exists, starts it with redirected streams, and hands the process to
/// a LanguageServerProcess, which then reads, writes and stops it.
/// </summary>
internal sealed class RunLanguageServerProcess : IRunLanguageServerProcess
{
    private readonly ProgramSettings _settings;
    private readonly CommandLineArguments _arguments;
    private readonly IJoinCommandLineArguments _joinArguments;
    private readonly IFileSystemManager _fileSystemManager;
    private readonly IAgent<LogMessage> _logAgent;

    public RunLanguageServerProcess(ProgramSettings settings,
                                    CommandLineArguments arguments,
                                    IJoinCommandLineArguments joinArguments,
                                    IFileSystemManager fileSystemManager,
                                    IAgent<LogMessage> logAgent)
    {
        _settings = settings;
        _arguments = arguments;
        _joinArguments = joinArguments;
        _fileSystemManager = fileSystemManager;
        _logAgent = logAgent;
    }

    public ILanguageServerProcess Run(IAgent<ILanguageServerMessage> proxy)
    {
        var fileName = _settings.LanguageServerPath;
        // The check runs before Process.Start, so a missing server surfaces as
        // FileNotFoundException carrying the configured path.
        if (!_fileSystemManager.ExistsFile(fileName))
        {
            throw new FileNotFoundException("The language server was not found.", fileName);
        }

        // With --lspLog the server gets exactly two arguments, "--log" and lsp.log inside the
        // program's logs folder. Without it, it gets none.
        string[] serverArguments = _arguments.IsWithLspLog
            ? ["--log", Path.Combine(PathExtensions.LogsPath, "lsp.log")]
            : [];
        // All three streams must be redirected: LanguageServerProcess writes messages to standard
        // input, reads them from standard output and reads error lines, and those stream
        // properties cannot be used otherwise. A null from Process.Start becomes
        // InvalidOperationException.
        var process = Process.Start(new ProcessStartInfo(fileName, _joinArguments.Join(serverArguments))
        {
            UseShellExecute = false,
            CreateNoWindow = true,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            StandardErrorEncoding = Encoding.UTF8
        }) ?? throw new InvalidOperationException("The language server did not start.");

        // The log agent is passed only with --lspLog. With null, LanguageServerProcess logs
        // neither the traffic nor the server's error lines.
        return new LanguageServerProcess(process, proxy, _arguments.IsWithLspLog ? _logAgent : null);
    }
}
