/*
 * The project tree part of the composition root: the tree presenter (also the "ProjectTree" tool
 * of the dock and the ProjectTreePresenter agent), its validator and the back-end scenario
 * stand-ins.
 */
using AgentModel.Contract;
using AgentModel.Implementations;
using Application;
using Application.AddNewComponentSaga;
using Application.LinkProgramToTaskSaga;
using BrariTix.Infrastructure.Adapters.Presenters;
using BrariTix.Infrastructure.Adapters.Validators;
using Avalonia.Controls.Templates;
using BrariTix.Infrastructure.Details.Views;
using BrariTix.Infrastructure.Stubs.Backend;
using Dock.Model.Mvvm.Controls;
using MessageBus;
using Ninject;

namespace BrariTix.Infrastructure.DI;

internal static partial class CompositionRoot
{
    static partial void BindProjectTree(IKernel kernel)
    {
        kernel.Bind<ProjectTreeItemNameValidator>().ToSelf().InSingletonScope();
        // Runs once, before the singleton presenter is first handed out. Without a current
        // Avalonia application no template is added.
        kernel.Bind<ProjectTreePresenter>().ToSelf().InSingletonScope().OnActivation((ctx, presenter) =>
        {
            // The dock shows the tree tool through this template.
            Avalonia.Application.Current?.DataTemplates.Add(
                new FuncDataTemplate<ProjectTreePresenter>((tree, _) => new ProjectTreeView { DataContext = tree }));
            // Connecting needs the concrete bus, so any other IMessageBus leaves the editor end
            // point unconnected. The dock agent is passed as a function, so AgentOf runs only when
            // the end point calls it.
            if (ctx.Kernel.Get<IMessageBus>() is InProcessMessageBus bus)
                bus.Connect(new StandInEditorEndPoint(() => AgentOf(ctx.Kernel, InjectingAgentType.CustomDocumentDock), ctx.Kernel.Get<StandInEditors>()));
        });
        // Named so DockFactory can ask for exactly this Tool; both this binding and the agent
        // binding below return the same presenter singleton.
        kernel.Bind<Tool>().ToMethod(ctx => ctx.Kernel.Get<ProjectTreePresenter>()).Named("ProjectTree");
        kernel.Bind<IAgent>().ToMethod(ctx => ctx.Kernel.Get<ProjectTreePresenter>())
            .WithMetadata(AgentKey, InjectingAgentType.ProjectTreePresenter);

        kernel.Bind<IAddNewComponentOrchestratorFactory>().To<StandInAddNewComponentOrchestratorFactory>().InSingletonScope();
        kernel.Bind<IRenameComponentOrchestratorFactory>().To<StandInRenameComponentOrchestratorFactory>().InSingletonScope();
        kernel.Bind<IRemoveComponentOrchestratorFactory>().To<StandInRemoveComponentOrchestratorFactory>().InSingletonScope();
        kernel.Bind<ILinkProgramToTaskOrchestratorFactory>().To<StandInLinkProgramToTaskOrchestratorFactory>().InSingletonScope();
        kernel.Bind<ISyncComponentNameOrchestratorFactory>().To<StandInSyncComponentNameOrchestratorFactory>().InSingletonScope();
        kernel.Bind<IImportTagsOrchestratorFactory>().To<StandInImportTagsOrchestratorFactory>().InSingletonScope();
        kernel.Bind<IChangeFileNameByComponentNameServiceFactory>().To<StandInChangeFileNameByComponentNameServiceFactory>().InSingletonScope();
    }

    /// <summary>
    /// The CustomDocumentDock kind is tagged by BindAgent in the main window part. First throws
    /// when no IAgent binding carries the kind asked for.
    /// </summary>
    private static IAgent AgentOf(IKernel kernel, InjectingAgentType type) =>
        kernel.GetAll<IAgent>(metadata => IsAgentOfType(metadata, type)).First();

    /// <summary>
    /// Has is checked before Get, so IAgent bindings without an agent kind are skipped instead of
    /// being read.
    /// </summary>
    private static bool IsAgentOfType(Ninject.Planning.Bindings.IBindingMetadata metadata, InjectingAgentType type) =>
        metadata.Has(AgentKey) && metadata.Get<InjectingAgentType>(AgentKey) == type;
}
