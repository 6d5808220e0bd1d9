/*
 * The main window's part of the composition root: the log, the error handler, the message bus and
 * its adapter, the main presenter with its dialogs, panes and document dock, the file and folder
 * pickers, the component list service, and the back-end stand-ins under stubs/Backend. Agents that
 * constructors ask for with [InjectAgent] are bound with that agent kind as metadata. The device
 * stand-in and the device services are created with the main presenter and joined to the bus. The project
 * tree's agent and pane and the language-server gateway are bound by the other parts.
 */
using AgentModel.Contract;
using AgentModel.Implementations;
using Application;
using Application.Messages;
using Application.RemoveBreakpointsSaga;
using Avalonia.Threading;
using BrariTix.Infrastructure.Adapters;
using BrariTix.Infrastructure.Adapters.Messages.Targets;
using BrariTix.Infrastructure.Adapters.Presenters;
using BrariTix.Infrastructure.Details;
using BrariTix.Infrastructure.Settings;
using BrariTix.Infrastructure.Stubs.Backend;
using Dock.Model.Mvvm.Controls;
using LanguageServerGateway.Contract;
using MessageBus;
using Ninject;
using Ninject.Syntax;

namespace BrariTix.Infrastructure.DI;

internal static partial class CompositionRoot
{
    /// <summary>
    /// The metadata key on every agent binding in this class: here, in BindAgent, and in
    /// IsAgentOfType in the project tree part.
    /// </summary>
    private static readonly string AgentKey = typeof(InjectAgentAttribute).FullName!;

    static partial void BindMainWindow(IKernel kernel)
    {
        // One binding for both interfaces, so the asynchronous and the synchronous log are the
        // same Logger singleton.
        kernel.Bind<IAgent<LogMessage>, ISyncAgent<LogMessage>>().To<Logger>().InSingletonScope();
        kernel.Bind<IShowMessage>().To<ShowMessage>().InSingletonScope();
        kernel.Bind<IAgent<Exception>>().To<ErrorHandler>().InSingletonScope();
        kernel.Bind<IShowOpenFileDialog, IShowOpenFolderDialog>().To<ShowOpenFileDialog>().InSingletonScope();
        kernel.Bind<IFindProjectFileName>().To<FindProjectFileName>().InSingletonScope();
        kernel.Bind<IAgent<LoadApplicationInfo>>().To<LoadApplicationInfoService>().InSingletonScope();
        kernel.Bind<InProcessMessageBus>().ToSelf().InSingletonScope();
        // Both the interface and the concrete class resolve to the one InProcessMessageBus
        // singleton, so the Connect calls below join the bus that everyone else sends on.
        kernel.Bind<IMessageBus>().ToMethod(ctx => ctx.Kernel.Get<InProcessMessageBus>());
        kernel.Bind<ICancellationAgent, CancellationAgent>().To<CancellationAgent>().InSingletonScope();
        // TaskScheduler.FromCurrentSynchronizationContext captures the context of the thread that
        // first resolves this singleton, and it throws when that thread has none. The first
        // resolution must therefore happen on a thread with a context, such as the UI thread.
        kernel.Bind<IReturnAddress>().ToMethod(_ => new ReturnAddress(TaskScheduler.FromCurrentSynchronizationContext())).InSingletonScope();
        // Tagged with the UserScenarioCoordinator kind under the same key that BindAgent uses.
        kernel.Bind<IMessageDispatcherWithConfirmation>()
              .ToMethod(ctx => new MessageDispatcherWithConfirmation(ctx.Kernel.Get<IAgent<Exception>>()))
              .InSingletonScope()
              .WithMetadata(AgentKey, InjectingAgentType.UserScenarioCoordinator);

        // The presenter is a singleton, so this runs once, when it is first created. The adapter,
        // the targets service and the device services are joined to the bus in that order.
        kernel.Bind<MainPresenter>().ToSelf().InSingletonScope().OnActivation((ctx, presenter) =>
        {
            // The adapter needs the presenter's agent, so the bus is joined once the presenter exists.
            var bus = ctx.Kernel.Get<InProcessMessageBus>();
            bus.Connect(ctx.Kernel.Get<MessageAdapter>());
            // Created directly rather than through the kernel, so this instance exists only on the
            // bus.
            bus.Connect(new TargetsService(bus, TargetsService.FileName));
            bus.Connect(ctx.Kernel.Get<DeviceServices>());
            // Sent last, so whatever the presenter does with it happens once all three are on the
            // bus.
            presenter.Send(new LoadTarget());
        });
        kernel.Bind<MessageAdapter>().ToSelf().InSingletonScope();
        kernel.Bind<MessageBoxPresenter>().ToSelf().InSingletonScope();
        kernel.Bind<NewProjectPresenter>().ToSelf().InSingletonScope();
        kernel.Bind<OutputPresenter>().ToSelf().InSingletonScope();
        kernel.Bind<PropertiesPresenter>().ToSelf().InSingletonScope();
        kernel.Bind<CustomDocumentDock>().ToSelf().InSingletonScope();
        kernel.Bind<ShowOpenFileDialogPresenter>().ToSelf().InSingletonScope();
        // The "ProjectTree" Tool is bound in the project tree part. Create binds every part before
        // anything is resolved, so it exists by the time this method runs.
        kernel.Bind<DockFactory>().ToMethod(ctx => new DockFactory(
            ctx.Kernel.Get<Tool>("ProjectTree"),
            ctx.Kernel.Get<CustomDocumentDock>(),
            ctx.Kernel.Get<OutputPresenter>(),
            ctx.Kernel.Get<PropertiesPresenter>())).InSingletonScope();

        BindAgent<MainPresenter>(kernel, InjectingAgentType.MainPresenter);
        BindAgent<OutputPresenter>(kernel, InjectingAgentType.OutputPresenter);
        // The document dock is registered under two agent kinds, so a lookup by either kind
        // returns the same singleton.
        BindAgent<CustomDocumentDock>(kernel, InjectingAgentType.DocumentDock);
        BindAgent<CustomDocumentDock>(kernel, InjectingAgentType.CustomDocumentDock);
        BindAgent<NewProjectPresenter>(kernel, InjectingAgentType.NewProjectPresenter);
        BindAgent<ShowOpenFileDialogPresenter>(kernel, InjectingAgentType.ShowOpenFileDialogPresenter);
        BindAgent<CloseMainViewService>(kernel, InjectingAgentType.CloseMainViewService);
        BindAgent<CodeGenerationStateAggregator>(kernel, InjectingAgentType.UpdateCodeGenerationStateAggregator);

        // Binding order does not matter to Ninject, so BindAgent may name classes that are bound
        // in BindBackEndStandIns.
        BindBackEndStandIns(kernel);
        ReportUnhandledExceptions(kernel);
    }

    private static void BindBackEndStandIns(IKernel kernel)
    {
        kernel.Bind<StandInProject>().ToMethod(ctx => new StandInProject(() => ctx.Kernel.Get<MainPresenter>())).InSingletonScope();
        kernel.Bind<StandInDevice>().ToSelf().InSingletonScope();
        kernel.Bind<DeviceServices>().ToSelf().InSingletonScope();
        kernel.Bind<EditorModule.MessageSystem.PluginCompositionRoot>().To<ConnectionSettingsEditor>().InSingletonScope();
        kernel.Bind<StandInEditors>().ToSelf().InSingletonScope();
        // ExtensionPluginCompositionRoot has two bindings. A constructor that takes an IEnumerable
        // of it, as LoadApplicationInfoService does, receives both. ToMethod hands out the
        // StandInEditors singleton rather than a second instance.
        kernel.Bind<EditorModule.MessageSystem.ExtensionPluginCompositionRoot>().ToMethod(ctx => ctx.Kernel.Get<StandInEditors>());
        kernel.Bind<EditorModule.MessageSystem.ExtensionPluginCompositionRoot>().To<StandInConfigurator>().InSingletonScope();
        // One ProjectServices singleton answers all three project messages.
        kernel.Bind<IAgent<SaveProject>, IAgent<BuildProject>, IAgent<WriteProjectToDevice>>().To<ProjectServices>().InSingletonScope();
        // The tree presenter is passed as a function, so it is created only when the orchestrator
        // factory calls it.
        kernel.Bind<ICreateProjectOrchestratorFactory>().ToMethod(ctx => new CreateProjectOrchestratorFactory(ctx.Kernel.Get<StandInProject>(), ctx.Kernel.Get<IMessageBus>(), () => ctx.Kernel.Get<ProjectTreePresenter>(), ctx.Kernel.Get<DeviceServices>(), ctx.Kernel.Get<CustomDocumentDock>())).InSingletonScope();
        kernel.Bind<IOpenProjectOrchestratorFactory>().ToMethod(ctx => new OpenProjectOrchestratorFactory(ctx.Kernel.Get<StandInProject>(), ctx.Kernel.Get<IMessageBus>(), () => ctx.Kernel.Get<ProjectTreePresenter>(), ctx.Kernel.Get<DeviceServices>(), ctx.Kernel.Get<CustomDocumentDock>())).InSingletonScope();
        kernel.Bind<IAgent<IUpdatesAgentMessages>>().To<UpdatesAgent>().InSingletonScope();
        kernel.Bind<IDisconnectDeviceService>().To<DisconnectDeviceService>().InSingletonScope();
        kernel.Bind<IShowDebuggerLocationService>().To<ShowDebuggerLocationService>().InSingletonScope();
        kernel.Bind<IRemoveAllBreakpointsServiceFactory>().To<RemoveAllBreakpointsServiceFactory>().InSingletonScope();
        kernel.Bind<IRollbackComponentChangesService>().To<RollbackComponentChangesService>().InSingletonScope();
        kernel.Bind<CloseMainViewService>().ToMethod(ctx => new CloseMainViewService(ctx.Kernel.Get<CustomDocumentDock>(), ctx.Kernel.Get<StandInProject>())).InSingletonScope();
        kernel.Bind<CodeGenerationStateAggregator>()
              .ToMethod(ctx => new CodeGenerationStateAggregator(() => ctx.Kernel.Get<MainPresenter>()))
              .InSingletonScope();
    }

    /// <summary>
    /// Both events are static and the handlers are never removed, so each one checks whether the
    /// kernel is disposed. After disposal the exception is left unhandled and nothing is resolved.
    /// </summary>
    private static void ReportUnhandledExceptions(IKernel kernel)
    {
        Dispatcher.UIThread.UnhandledException += (_, e) =>
        {
            if (!kernel.IsDisposed)
            {
                // Marking it handled stops the dispatcher from rethrowing it.
                e.Handled = true;
                kernel.Get<IAgent<Exception>>().Send(e.Exception);
            }
        };
        TaskScheduler.UnobservedTaskException += (_, e) =>
        {
            if (!kernel.IsDisposed)
            {
                e.SetObserved();
                // The event wraps task faults in an AggregateException; its first inner exception
                // is reported when there is one, otherwise the wrapper itself.
                kernel.Get<IAgent<Exception>>().Send(e.Exception.InnerException ?? e.Exception);
            }
        };
    }

    /// <summary>
    /// The IAgent binding has no scope of its own. Each resolution calls Get&lt;T&gt;, so it
    /// returns T's own singleton, which must be bound elsewhere.
    /// </summary>
    private static void BindAgent<T>(IKernel kernel, InjectingAgentType agentType) where T : IAgent =>
        kernel.Bind<IAgent>().ToMethod(ctx => ctx.Kernel.Get<T>()).WithMetadata(AgentKey, agentType);
}
