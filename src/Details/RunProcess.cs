/*
 * Checks that the executable file exists, starts it hidden with UTF-8 redirected streams, gathers
 * its standard output lines into one shared builder while it runs, and returns that text once it
 * exits with code zero. Every failure is raised as an exception inside the lambda passed to
 * Prelude.TryCatch: a missing file, a null process, cancellation on timeout or a nonzero exit
 * code.
 */
using FunctionalProgramming;
using System.Diagnostics;
using System.Text;

using static FunctionalProgramming.TaskEx;

namespace BrariTix.Infrastructure.Details;

internal sealed class RunProcess : IRunProcess {

    private readonly IFileSystemManager _fileSystemManager;

    public RunProcess(IFileSystemManager fileSystemManager) {
        _fileSystemManager = fileSystemManager;
    }

    /// <summary>
    /// timeout is in milliseconds and starts the cancellation source, so the default of 5000 stops
    /// waiting after five seconds.
    /// </summary>
    public Task<Result<string>> RunWithStdOut(string applicationFileName, string arguments, int timeout = 5000) {


        return Prelude.TryCatch(new Func<Task<string>>(() => {
            if (_fileSystemManager.ExistsFile(applicationFileName)) {


                return new ProcessStartInfo(applicationFileName, arguments) {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    StandardOutputEncoding = Encoding.UTF8,
                    StandardErrorEncoding = Encoding.UTF8
                }.AsTask()
                .Then(Process.Start)
                .Then(process => {
                    // Process.Start can return null. Pairing the process with a fresh builder lets
                    // the later steps share one output buffer.
                    return (process ?? throw new InvalidOperationException(), new StringBuilder());
                })
                .Then(tuple => {
                    return new CancellationTokenSource(timeout).Using(cancellation => {
                        return tuple.Item1.Using(process => {
                            return tuple.Item2.AsTask().Then((StringBuilder output) => {
                                // The handler is attached before BeginOutputReadLine so no early
                                // line is missed. Null and whitespace-only lines are dropped, and
                                // a separator goes only between kept lines: output "a", "", "b"
                                // becomes "a", newline, "b".
                                process.OutputDataReceived += (_, args) => {
                                    args.Data.AsOption()
                                    .Where((data) => !string.IsNullOrWhiteSpace(data))
                                    .Tap((data) => (output.Length > 0 ? output.Append(Environment.NewLine) : output).Append(data));

                                };


                            }).Then(process.BeginOutputReadLine)
                            .Then(process.BeginErrorReadLine) // drained, or a child that fills the error pipe blocks
                            .Then(() => process.WaitForExitAsync(cancellation.Token))
                            .Then(() => {
                                // ExitCode is read only after WaitForExitAsync has completed
                                // without cancellation.
                                if (process.ExitCode != 0) {
                                    throw new InvalidOperationException();
                                }

                                return string.Join(Environment.NewLine, tuple.Item2);
                            });
                        });
                    });



                });

            }

            throw new InvalidOperationException();
        }));


    }
}
