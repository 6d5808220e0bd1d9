/*
 * The language-server client: the runner that starts the server process, the proxy that talks to
 * it, and the gateway the editors and the message adapter use. The proxy is sent Initialize when
 * it is created (in the program, once the work in hand on the UI thread has joined the message
 * adapter to the bus, so that a server that fails at once is reported) and Stop when the kernel is
 * disposed.
 */
using System.Collections.Immutable;
using System.Diagnostics;
using AgentModel;
using AgentModel.Contract;
using BrariTix.Infrastructure.Adapters;
using BrariTix.Infrastructure.Details;
using LanguageServerGateway.Contract;
using LanguageServerProxy.Messages;
using Ninject;
using Gateway = BrariTix.Infrastructure.Adapters.LanguageServer.LanguageServerGateway;
using Proxy = BrariTix.Infrastructure.Adapters.LanguageServer.LanguageServerProxy;

namespace BrariTix.Infrastructure.DI;

internal static partial class CompositionRoot
{
    /// <summary>The token types the editors can colour.</summary>
    private static readonly ImmutableArray<string> EditorTokenTypes =
        ["keyword", "variable", "type", "function", "number", "string", "comment", "operator"];

    static partial void BindLanguageServer(IKernel kernel)
    {
        kernel.Bind<IFileSystemManager>().To<FileSystemManager>().InSingletonScope();
        kernel.Bind<IJoinCommandLineArguments>().To<JoinCommandLineArguments>().InSingletonScope();
        kernel.Bind<IRunLanguageServerProcess>().To<RunLanguageServerProcess>().InSingletonScope();
        kernel.Bind<IAgent<ILanguageServerMessage>, Proxy>().To<Proxy>().InSingletonScope()
            .OnActivation((context, proxy) =>
            {
                // Resolved here, not when the server answers: the answer may come while the kernel is being disposed.
                var log = context.Kernel.Get<IAgent<LogMessage>>();
                AfterWorkInHand(() => proxy.Send(new Initialize(
                    PathExtensions.DefaultProjectPath,
                    EditorTokenTypes,
                    legend => log.Send(new LogMessage(
                        "The language server colours {TokenTypes}", string.Join(", ", legend.SemanticTokenTypes))))));
            })
            .OnDeactivation(proxy =>
            {
                proxy.Send(new Stop());
                proxy.Stop().CompletionTask.Wait();
            });
        kernel.Bind<ILanguageServerGateway>().To<Gateway>().InSingletonScope();
    }

    /// <summary>Posts the action to the current synchronization context, or runs it at once where there is none.</summary>
    private static void AfterWorkInHand(Action action)
    {
        if (SynchronizationContext.Current is { } context)
        {
            context.Post(_ => action(), null);
        }
        else
        {
            action();
        }
    }
}
