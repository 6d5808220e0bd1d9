/*
 * Handles project tree edits and program-link additions for a presenter that looks up view models
 * in the tree and turns user actions into bus messages. Committing an edited name either adds a
 * pending component under its container and the tree's device, or renames an existing component.
 * Adding programs to a task opens a selection dialog, checks the task's item limit, and sends new
 * links with consecutive order numbers. Context menu items and placeholder insertion respect
 * online mode and container limits. Failed tree lookups end in an InvalidOperationException rather
 * than a silent skip.
 */
using AgentModel.Contract;
using Application.Messages;
using CommunityToolkit.Mvvm.Input;
using ProjectTree.Messages;
using ProjectTree.Messages.Commands;
using DeviceCommunication.Messages;
using Dock.Model.Mvvm.Controls;
using FunctionalProgramming;
using System.Collections.ObjectModel;
using MessageBus;
using BrariTix.Infrastructure.Adapters.ViewModels;
using BrariTix.Infrastructure.Adapters.ViewModels.ProgramLinkAdding;
using Ninject;
using BrariTix.Framework.Presenter;
using BrariTix.Infrastructure.Adapters.Messages;
using BrariTix.Infrastructure.Adapters.Messages.ProjectTree;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;
using BrariTix.Infrastructure.Adapters.Views.ProgramLinkAdding;
using BrariTix.Infrastructure.Properties;
using Serilog;
using System.Collections.Immutable;
using UniformResourceName;
using static FunctionalProgramming.Prelude;
using NVs = BrariTix.Infrastructure.Adapters.ViewModels;
using VAs = BrariTix.Infrastructure.Adapters.Views;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public sealed partial class ProjectTreePresenter
        : Tool
        , INameValidator
        , IAgent
{

    #region Сообщения, которые отправляются

    /// <summary>
    /// The device is the first DeviceViewModel found from the root; without one nothing is sent and
    /// the call throws. A pending AddingViewModel becomes an AddNewComponentCommand and returns
    /// early, so the rename checks below apply only to existing items.
    /// </summary>
    public async Task OnAdd(IEditableNameViewModel editableNameViewModel)
    {
        if (editableNameViewModel is null)
            throw new InvalidOperationException();

        var device = FindViewModelFromRoot<DeviceViewModel>(_ => true);

        await device.Match<Task>(
            async device =>
            {
                if (editableNameViewModel is AddingViewModel c)
                {
                    // The parent container's id becomes the new parent id, and the cast requires
                    // that container to be a NewProjectTreeItemViewModel.
                    var container = FindParentComponentContainer(c, ViewModel);
                    await container.Match(
                        async container => await _messageBus.Send(new AddNewComponentCommand
                        (
                            OldUCompUId: c.ProjectComponentUId,
                            NewParentUCompUId: ((NewProjectTreeItemViewModel)container).ProjectComponentUId,
                            NewTargetUCompUId: device.ProjectComponentUId,
                            TargetCompId: c.TargetComponentId,
                            Name: c.EditableName)),
                        () => throw new InvalidOperationException());

                    return;
                }

                if (string.IsNullOrEmpty(editableNameViewModel.EditableName))
                    throw new InvalidOperationException();

                var projectViewModel = editableNameViewModel as NewProjectTreeItemViewModel
                    ?? throw new InvalidOperationException();

                // A name that differs only in case, for example "Main" changed to "MAIN", counts
                // as no change and sends nothing.
                if (string.Equals(projectViewModel.Name, editableNameViewModel.EditableName, StringComparison.OrdinalIgnoreCase))
                    return;

                // Renaming needs the item's plugin URN; an item without one throws.
                await projectViewModel.PluginUrn.Match(
                    async pluginUrn =>
                    {
                        await _messageBus.Send(new RenameComponentCommand(projectViewModel.ProjectComponentUId, pluginUrn, editableNameViewModel.EditableName));
                    },
                    () => throw new InvalidOperationException());
            },
            () => throw new InvalidOperationException());
    }


    #endregion

    #region Другие обработчики сообщений

    public async Task OnMessageReceived(AddTaskToInFrameProgramLoadedCommand c)
    {
        var task = FindViewModelFromRoot<TaskViewModel>(_ => true);

        await task
            .OrElse(() => throw new InvalidOperationException())
            .Tap(async taskViewModel =>
            {
                // With no limit the dialog opens directly. With a limit the item count is checked
                // first: MaxCount 4 with 4 items shows the limit error box and opens no dialog,
                // while 3 items proceeds.
                await taskViewModel.MaxCount.AsTask().IfNone(() => AddProgramIfAllowedToAdd(taskViewModel))
                    .IfElse(maxCount => taskViewModel.Items.Count >= maxCount,
                        async maxCount => await MessageView.Show(new MessageData(
                            string.Format(Resources.CannotAddProgramDueLimit, maxCount),
                            MessageBoxButtons.OK,
                            MessageBoxImages.Error,
                            Resources.CannotAddProgramDueLimitHeader)),
                        async _ => await AddProgramIfAllowedToAdd(taskViewModel));
            });
    }

    #endregion

    #region Частные методы

    private async Task AddProgramIfAllowedToAdd(TaskViewModel taskViewModel)
    {
        // The programs offered are every ProgramViewModel nested under the first POU found among
        // the root items.
        await FindViewModel<PouViewModel>(ViewModel.Items, _ => true)
            .OrElse(() => throw new InvalidOperationException())
            .Map(pouViewModel => GetNestedViewModelsFrom<ProgramViewModel>([pouViewModel]))
            .Map(programs => ProgramLinkAddingView.Show(CreateProgramLinkAddingPresenter(taskViewModel.Name, programs)))
            .Where(selectedPrograms => !selectedPrograms.IsDefaultOrEmpty)
            .Tap(selectedPrograms => taskViewModel.MaxCount
                .If(count => count < selectedPrograms.Length + taskViewModel.Items.Count,
                    count => throw new InvalidOperationException(string.Format(Resources.CannotAddProgramDueLimit, count))))
            .Tap(selectedPrograms => AddProgramLinksToTaskBasedOn(taskViewModel.ProjectComponentUId,
                taskViewModel.Items.OfType<ProgramLinkViewModel>().LastOrDefault(), selectedPrograms))
            .Ignore();
    }

    /// <summary>
    /// Each dialog entry carries the program's name, the names of tasks already linked to it, and
    /// its component id, under a title formatted with the task name.
    /// </summary>
    private ProgramLinkAddingPresenter CreateProgramLinkAddingPresenter(string taskName, IEnumerable<ProgramViewModel> programs)
    {
        return new ProgramLinkAddingPresenter
        {
            AddingViewModel = new ProgramLinkAddingViewModel(string.Format(Resources.AddProgramLinkWindowTitle, taskName),
                programs.Select(p => new NVs.AddProgramLink.ProgramViewModel(p.Name, GetLinkedToProgramTaskNames(p.Name), p.ProjectComponentUId)))
        };
    }

    private async Task AddProgramLinksToTaskBasedOn(Guid projectComponentUId, ProgramLinkViewModel? lastProgramLink,
        IImmutableList<NVs.AddProgramLink.ProgramViewModel> selectedPrograms)
    {
        // Numbering continues after the last ProgramLinkViewModel's Order, or starts at 0 when the
        // task has no links.
        await Some(lastProgramLink != null ? lastProgramLink.Order + 1 : 0)
            .Tap(async lastIndex =>
            {
                int index = lastIndex;
                // The counter advances once per selected program, so with a last order of 2 and
                // three picks the orders sent are 3, 4 and 5, paired by position with the names.
                await _messageBus.Send(new AddProgramLinksToTaskCommand(projectComponentUId,
                    [.. selectedPrograms.Select(_ => index++)],
                    [.. selectedPrograms.Select(p => p.Name)]));
            });
    }

    #endregion

    private IEnumerable<MenuItemViewModel> FindMenuItemsByConnectableComponentOf(
        CommunicationsComponent c,
        IEnumerable<ConnectableComponent> connectableComponents)
    {
        // The sequence is deferred, so each enumeration builds new menu items and commands. The
        // commands are disabled while online mode is on, and they add the chosen component to the
        // communications component identified by c.UniqueId.
        var items = connectableComponents
                    .Select(component => new MenuItemViewModel
                    {
                        Header = string.Format(Resources.ProjectTreeContextMenu_Add, component.DisplayName),
                        Command = new AsyncRelayCommand<ConnectableComponent>(async component =>
                        {
                            await OnAddToCommunication(component, c.UniqueId);
                        }, _ => !ViewModel.IsOnlineModeEnabled),
                        CommandParameter = component
                    });

        return items;
    }

    private Task InsertNewInstance(IComponentContainer parent, ConnectableComponent connectableComponent,
        Option<int> maxCount, string overFlowMessage)
    {
        // The limit counts the item about to be inserted: max 3 with 3 existing items gives 4 > 3
        // and throws with overFlowMessage, while no limit always inserts.
        return maxCount
            .If(max => parent.Items.Count + 1 > max,
                _ => throw new InvalidOperationException(overFlowMessage))
            .Match(_ => insertInstance(), insertInstance);

        void insertInstance()
        {
            // The generated name must avoid the names of every NewProjectTreeItemViewModel in the
            // tree, not just this parent's. The placeholder goes in at index 0 so it shows first,
            // and a failure to generate a name throws.
            _generateInstanceNameService
                .GenerateInstanceNameBy(connectableComponent.TemplateName,
                    GetNestedViewModelsFrom<NewProjectTreeItemViewModel>(ViewModel.Items).Select(item => item.Name))
                .Match(newInstanceName => parent.Items.Insert(0, new AddingViewModel(Guid.NewGuid(), newInstanceName, true,
                        connectableComponent.DisplayName, connectableComponent.TargetComponentId)),
                    () => throw new InvalidOperationException());
        }
    }

    public void OnMessageReceived(AddLinkOfNonExistentProgramToTask message)
    {
        // The task is matched by component id; a missing task or a missing named program throws.
        var task = FindViewModelFromRoot<TaskViewModel>(task => task.ProjectComponentUId == message.TaskComponentUId);
        task.Bind(c => FindProgramViewModel(c, message))
                .Match(programs => updateLinkIn(programs, message),
                    () => throw new InvalidOperationException());
    }

    private Option<ObservableCollection<ViewModelBase>> FindProgramViewModel(TaskViewModel task, AddLinkOfNonExistentProgramToTask message)
    {
        // Despite its name, this returns the task's own items. The program lookup only confirms
        // that a program with a matching name exists somewhere in the tree.
        var programOption = FindViewModelFromRoot<ProgramViewModel>(p => EqualsProgramNames(p.Name, message.ProgramName));

        return programOption.Match(p => task.Items,
                    () => throw new InvalidOperationException());
    }
}
