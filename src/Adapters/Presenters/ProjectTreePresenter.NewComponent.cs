/*
 * Lets the project tree presenter start its message agent and route each tree message to a
 * matching Handle overload. Two of those handlers work as a pair. AddOpeningComponentToTree puts a
 * placeholder under a parent item, and ComponentOpenedEvent later builds the real view model and
 * swaps it into the placeholder's container, matched by unique id. Other handlers flag a component
 * as unavailable and let the user pick a configurator device, with the choice passed back through
 * a callback. Every lookup walks the tree from the ViewModel root, and the constructor must run on
 * a thread that has a synchronization context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AgentModel.Contract;
using AgentModel;
using FunctionalProgramming;
using Application.Messages.ProjectTree;
using ProjectTree.Messages;
using ProjectTree.Messages.Events;
using ProjectTree.Messages.ModbusMaster;
using BrariTix.Infrastructure.Adapters.ViewModels;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;
using static FunctionalProgramming.Prelude;

namespace BrariTix.Infrastructure.Adapters.Presenters;

#pragma warning disable CS0618 // Type or member is obsolete
public sealed partial class ProjectTreePresenter
{
    /// <summary>
    /// Depth-first search for the container that directly holds viewModel, returning the first
    /// match. Each item is checked before the search goes into it. Passing the root itself as
    /// viewModel gives None, because no container lists the root.
    /// </summary>
    private static Option<IComponentContainer> FindParentComponentContainer(ViewModelBase viewModel, IComponentContainer container)
    {
        foreach (ViewModelBase item in container.Items)
        {
            // Identity decides the match, so an Equals override on the view models cannot make a
            // different item count as the one sought.
            if (ReferenceEquals(item, viewModel))
            {
                return Some(container);
            }

            if (item is IComponentContainer nestedContainer)
            {
                var found = FindParentComponentContainer(viewModel, nestedContainer);
                // The search stops at the first nested hit, so the rest of the tree is not scanned
                // once the parent is known.
                if (found != None)
                {
                    return found;
                }
            }
        }

        return None;
    }

    /// <summary>
    /// Yields the name of every TaskViewModel anywhere in the tree that has a direct
    /// ProgramLinkViewModel child named exactly programName, using case-sensitive ordinal equality.
    /// For example, if task T1 links Main and T2 links Aux, asking for Main yields only T1. Because
    /// Select is deferred, the names are read when the caller enumerates the result.
    /// </summary>
    private IEnumerable<string> GetLinkedToProgramTaskNames(string programName)
    {
        return FindViewModels<TaskViewModel>(
                ViewModel.Items,
                taskViewModel => taskViewModel.Items
                    .OfType<ProgramLinkViewModel>()
                    .Any(programLink => programLink.Name == programName))
            .Select(t => t.Name);
    }

    private ProjectTreePresenter(
        IAgent<Exception> errorHandler,
        IAgent<LogMessage> logAgent,
        IAgent documentDockAgent)
    {
        _documentDockAgent = documentDockAgent;
        // The registrator dispatches on message type, and the agent calls registrator.Handle for
        // every message. Because the same registrator instance is shared, handlers registered
        // after Start are still reached.
        var registrator = new MessageRegistrator(Name);
        // FromCurrentSynchronizationContext throws InvalidOperationException when
        // SynchronizationContext.Current is null. Handlers then run on the captured context, which
        // lets them change tree items directly.
        _self = AgentModel.Agent.Start(
            Name,
            registrator.Handle,
            errorHandler.Send,
            logAgent.Send,
            TaskScheduler.FromCurrentSynchronizationContext(),
            false);

        // Each type argument makes the compiler pick the Handle overload for that message, so a
        // new message needs both a Handle method and a line here.
        registrator.RegisterHandler<ResetTree>(Handle);
        registrator.RegisterHandler<BrariTix.Infrastructure.Adapters.Messages.ProjectTree.AddDeviceToTree>(Handle);
        registrator.RegisterHandler<BrariTix.Infrastructure.Adapters.Messages.ProjectTree.AddPouToTree>(HandleAddPouToTree);
        registrator.RegisterHandler<BrariTix.Infrastructure.Adapters.Messages.ProjectTree.AddPouComponentToTree>(Handle);
        registrator.RegisterHandler<BrariTix.Infrastructure.Adapters.Messages.ProjectTree.AddTaskManagerToTree>(Handle);
        registrator.RegisterHandler<BrariTix.Infrastructure.Adapters.Messages.ProjectTree.AddTaskToTree>(Handle);
        registrator.RegisterHandler<BrariTix.Infrastructure.Adapters.Messages.ProjectTree.AddOpeningComponentToTree>(Handle);
        registrator.RegisterHandler<BrariTix.Infrastructure.Adapters.Messages.ProjectTree.AddConfiguratorDeviceToTree>(Handle);
        registrator.RegisterHandler<BrariTix.Infrastructure.Adapters.Messages.ProjectTree.UpdateComponentName>(Handle);
        registrator.RegisterHandler<MarkAsSaved>(Handle);
        registrator.RegisterHandler<BrariTix.Infrastructure.Adapters.Messages.ProjectTree.RemoveTaskFromTree>(Handle);
        registrator.RegisterHandler<BrariTix.Infrastructure.Adapters.Messages.ProjectTree.RemoveCommunicationFromTree>(Handle);
        registrator.RegisterHandler<BrariTix.Infrastructure.Adapters.Messages.ProjectTree.RemoveCommunicationInterfaceFromTree>(Handle);
        registrator.RegisterHandler<BrariTix.Infrastructure.Adapters.Messages.ProjectTree.RemovePouComponentFromTree>(Handle);
        registrator.RegisterHandler<RemoveComponentFromTree>(Handle);
        registrator.RegisterHandler<BrariTix.Infrastructure.Adapters.Messages.ProjectTree.LinkProgramToTask>(Handle);
        registrator.RegisterHandler<BrariTix.Infrastructure.Adapters.Messages.ProjectTree.MarkComponentAsUnavailable>(Handle);
        registrator.RegisterHandler<BrariTix.Infrastructure.Adapters.Messages.ProjectTree.UpdateProjectTreeItemError>(Handle);
        registrator.RegisterHandler<UpdateProjectTreeItemIcon>(Handle);
        registrator.RegisterHandler<BrariTix.Infrastructure.Adapters.Messages.ProjectTree.UpdateProgramLinkError>(Handle);
        registrator.RegisterHandler<BrariTix.Infrastructure.Adapters.Messages.ProjectTree.MarkProgramLinkAsValid>(Handle);
        registrator.RegisterHandler<ShowConfiguratorDeviceSelectionView>(Handle);
        registrator.RegisterHandler<BrariTix.Infrastructure.Adapters.Messages.ProjectTree.OpenDeviceConnectionSettings>(Handle);
        registrator.RegisterHandler<SaveProjectIfModified>(Handle);
        registrator.RegisterHandler<UpdateDeviceConnectionStatus>(Handle);
        registrator.RegisterHandler<BrariTix.Infrastructure.Adapters.Messages.ProjectTree.UnlinkProgramFromTask>(Handle);
        registrator.RegisterHandler<BrariTix.Infrastructure.Adapters.Messages.ProjectTree.ConnectToDevice>(Handle);
        registrator.RegisterHandler<BrariTix.Infrastructure.Adapters.Messages.ProjectTree.UpdateProgramLinkOrder>(Handle);
        registrator.RegisterHandler<global::Application.Messages.EnableOnlineMode>(Handle);
        registrator.RegisterHandler<DisableOnlineMode>(Handle);
        registrator.RegisterHandler<ProjectTree.Messages.Events.ComponentOpenedEvent>(Handle);
        registrator.RegisterHandler<ProjectTree.Messages.Events.ComponentAddedEvent>(Handle);

        //Confirmation
        registrator.RegisterHandler<ShowConfirmationView>(Handle);

        //New component
        registrator.RegisterHandler<ShowAddingComponent>(Handle);

        registrator.RegisterHandler<ShowMessageView>(Handle);
        registrator.RegisterHandler<ShowSelectProgramView>(Handle);

        //Rename form
        registrator.RegisterHandler<CancelNameEditing>(Handle);

        //update component name
        registrator.RegisterHandler<MarkComponentNameAsSynced>(Handle);
        registrator.RegisterHandler<MarkComponentNameAsUnsynced>(Handle);
        registrator.RegisterHandler<UpdateComponentInstanceName>(Handle);

        // online debug
        registrator.RegisterHandler<global::Application.Messages.ProjectTree.OnlineDebug.MarkTasksAsPaused>(Handle);
        registrator.RegisterHandler<global::Application.Messages.ProjectTree.OnlineDebug.MarkTasksAsExecuting>(Handle);
        registrator.RegisterHandler<BrariTix.Infrastructure.Adapters.Messages.ProjectTree.ChangeProgramState>(Handle);
    }

    /// <summary>
    /// Collects every configurator device in the tree, including an empty set, and shows them in
    /// the selection view. The Bind means Show gives back an Option. The callback always runs: it
    /// gets Some with the chosen device's component id, or None when nothing is picked.
    /// </summary>
    private Task Handle(ShowConfiguratorDeviceSelectionView c)
    {
        return Some(this.FindViewModelsFromRoot<ConfiguratorDeviceViewModel>(_ => true))
            .Map(
                allConfiguratorDevices =>
                {
                    return new ConfiguratorDeviceSelectionPresenter(new System.Collections.ObjectModel.ObservableCollection<ConfiguratorDeviceViewModel>(allConfiguratorDevices));
                })
            .Bind(presenter => ConfiguratorDeviceSelectionView.Show(presenter))
            .Match(
                selectedDevice => c.OnClosed(Some(selectedDevice.ProjectComponentUId)),
                () => c.OnClosed(None));
    }

    private void Handle(ComponentOpenedEvent ev)
    {
        // The first matching case wins, so a derived component type has to be listed before any
        // base type it shares a case with. A type with no case throws NotSupportedException.
        NewProjectTreeItemViewModel viewModel = ev.Component switch
        {
            TcpMasterComponent c => CreateModbusComponentViewModel(c.UniqueId, c.Name, c.DisplayName, c.PluginUrn, c.ConnectableComponents),
            SerialMasterComponent c => CreateModbusComponentViewModel(c.UniqueId, c.Name, c.DisplayName, c.PluginUrn, c.ConnectableComponents),
            SerialUartComponent c => CreateUartViewModel(c.UniqueId, c.Name, c.DisplayName, c.PluginUrn),
            SerialSlaveComponent c => CreateModbusSlaveDeviceViewModel(c.UniqueId, c.Name, c.DisplayName, c.PluginUrn),
            ModbusSlaveComponent c => CreateModbusComponentViewModel(c.UniqueId, c.Name, c.DisplayName, c.PluginUrn, c.ConnectableComponents),
            SlaveDeviceComponent c => CreateModbusSlaveDeviceViewModel(c.UniqueId, c.Name, c.DisplayName, c.PluginUrn),
            TcpServerComponent c => CreateTcpServerViewModel(c),
            UartComponent c => CreateUartViewModel(c.UniqueId, c.Name, c.DisplayName, c.PluginUrn),
            TaskComponent c => CreateTaskViewModel(c),
            ProgramComponent c => CreatePouComponentViewModel(c.UniqueId, c.Name, c.DisplayName, c.PluginUrn, BrariTix.Infrastructure.Adapters.Messages.ProjectTree.PouType.Program, c.InstanceName),
            FunctionComponent c => CreatePouComponentViewModel(c.UniqueId, c.Name, c.DisplayName, c.PluginUrn, BrariTix.Infrastructure.Adapters.Messages.ProjectTree.PouType.Function, c.InstanceName),
            FunctionBlockComponent c => CreatePouComponentViewModel(c.UniqueId, c.Name, c.DisplayName, c.PluginUrn, BrariTix.Infrastructure.Adapters.Messages.ProjectTree.PouType.FunctionBlock, c.InstanceName),
            _ => throw new NotSupportedException(),
        };

        // A placeholder with the same component id must already be in the tree, and its parent
        // container must be found. Otherwise InvalidOperationException is thrown and nothing is
        // replaced.
        Some(viewModel)
            .Tap(viewModel =>
            {
                // Matching is on ProjectComponentUId alone, so the opened component must keep the
                // id its placeholder was given.
                this.FindViewModelFromRoot<OpeningComponentViewModel>(vm => vm.ProjectComponentUId == viewModel.ProjectComponentUId)
                    .Match(
                        old => FindParentComponentContainer(old, ViewModel)
                            .OrElse(() => throw new InvalidOperationException())
                            .Tap(parent => ReplaceComponent(parent, old, viewModel)),
                        () => throw new InvalidOperationException());
            });
    }

    private void Handle(BrariTix.Infrastructure.Adapters.Messages.ProjectTree.AddOpeningComponentToTree c)
    {
        // The parent is looked up by id. InvalidOperationException is thrown when no tree item has
        // ParentComponentUId.
        this.FindViewModelFromRoot<NewProjectTreeItemViewModel>(model => model.ProjectComponentUId == c.ParentComponentUId)
                    .Map(model => model as IComponentContainer)
                    .OrElse(() => throw new InvalidOperationException())
                    .Tap(parent =>
                    {
                        // The placeholder carries the component's own id so that
                        // ComponentOpenedEvent can later find and replace it.
                        parent.Items.Add(new OpeningComponentViewModel(c.ComponentUId, c.Name, c.PluginUrn, null, null));
                    })
                    .Tap(SortViewModels);
    }

    private void Handle(BrariTix.Infrastructure.Adapters.Messages.ProjectTree.MarkComponentAsUnavailable c)
    {
        // Finds the item with the component's own id, not its parent.
        // A missing item throws InvalidOperationException. When the item is found, it is flagged,
        // given the message as its node text, and its display name is set to empty.
        this.FindViewModelFromRoot<NewProjectTreeItemViewModel>(viewModel => viewModel.ProjectComponentUId == c.ComponentUId)
            .Match(
            component =>
            {
                component.IsUnavailable = true;
                component.NodeMessage = c.Message;
                component.DisplayName = string.Empty;
            },
            () => throw new InvalidOperationException());
    }
}
