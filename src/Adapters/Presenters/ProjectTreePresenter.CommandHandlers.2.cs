/*
 * Handles the project tree's commands for removing components, removing program links from tasks,
 * adding components and dropping programs onto tasks. It also holds helpers that search the tree
 * of view models. Each handler in the Implementation region wraps its work in Prelude.TryCatch, so
 * exceptions become error results that go to _errorHandler.Send instead of escaping. Removal picks
 * a message-bus command by the view model's type, then reads a per-kind boolean setting: false
 * sends the command at once, otherwise a confirmation dialog is shown, its opt-out choice is
 * saved, and the command is sent only if the user accepts. Lookups start from ViewModel.Items and
 * use GetNestedViewModelsFrom to flatten the tree.
 */
using System.Globalization;
using AgentModel.Contract;
using Dock.Model.Mvvm.Controls;
using FunctionalProgramming;
using MessageBus;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using BrariTix.Infrastructure.Adapters.Contract;
using BrariTix.Infrastructure.Adapters.ViewModels;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;
using BrariTix.Infrastructure.Properties;
using ProjectTree.Messages.Commands;
using UniformResourceName;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public sealed partial class ProjectTreePresenter : Tool, INameValidator, IAgent
{
    #region Implementation

    /// <summary>
    /// Dispatches a removal request by the concrete view model type. Tasks, program units and the
    /// four communication kinds each go through RemoveComponentWithConfirmation with their own
    /// message, setting key and command factory, while a program link goes to RemoveProgramLink.
    /// Null throws InvalidOperationException and any other type throws NotSupportedException, and
    /// both become errors for _errorHandler.
    /// </summary>
    private Task OnRemoveComponent(ViewModelBase viewModel)
    {
        Task<Result<Unit>> tryRemoveComponent = Prelude.TryCatch(() =>
        {
            // Arms are tested from top to bottom and the first match wins. Slave devices and
            // Modbus components share one setting key, and TCP servers and UARTs share another, so
            // opting out of the prompt for one kind also opts out for the kind sharing its key.
            return viewModel switch
            {
                null => throw new InvalidOperationException(),
                TaskViewModel task => RemoveComponentWithConfirmation(task, Resources.RemoveTaskConfirmation, "NeedAskTaskRemoveConfirmation", (componentId, pluginUrn, deviceId) => new RemoveTaskComponentCommand(componentId, pluginUrn, deviceId)),
                NewProjectTreeItemViewModel pou and (ProgramViewModel or NewProjectComponentViewModel) => RemoveComponentWithConfirmation(pou, Resources.RemoveComponentConfirmation, "NeedAskComponentRemoveConfirmation", (componentId, pluginUrn, deviceId) => new RemovePouComponentCommand(componentId, pluginUrn, deviceId)),
                ModbusSlaveDeviceViewModel slaveDevice => RemoveComponentWithConfirmation(slaveDevice, Resources.RemoveCommunicationConfirmation, "NeedAskCommunicationRemoveConfirmation", (componentId, pluginUrn, deviceId) => new RemoveCommunicationComponentCommand(componentId, pluginUrn, deviceId)),
                ModbusComponentViewModel tcpDevice => RemoveComponentWithConfirmation(tcpDevice, Resources.RemoveCommunicationConfirmation, "NeedAskCommunicationRemoveConfirmation", (componentId, pluginUrn, deviceId) => new RemoveCommunicationComponentCommand(componentId, pluginUrn, deviceId)),
                TcpServerViewModel tcpServer => RemoveComponentWithConfirmation(tcpServer, Resources.RemoveCommunicationConfirmation, "NeedAskCommunicationInterfaceRemoveConfirmation", (componentId, pluginUrn, deviceId) => new RemoveCommunicationComponentCommand(componentId, pluginUrn, deviceId)),
                UartViewModel uart => RemoveComponentWithConfirmation(uart, Resources.RemoveCommunicationConfirmation, "NeedAskCommunicationInterfaceRemoveConfirmation", (componentId, pluginUrn, deviceId) => new RemoveCommunicationComponentCommand(componentId, pluginUrn, deviceId)),
                ProgramLinkViewModel pv => RemoveProgramLink(pv, "NeedAskProgramLinkRemoveConfirmation"),
                _ => throw new NotSupportedException(),
            };
        });

        // Failures, including the exceptions thrown by the switch above, are handed to
        // _errorHandler.Send.
        return tryRemoveComponent.MatchError(_errorHandler.Send);
    }

    /// <summary>
    /// Removes the link between a program and the task holding it, after an optional confirmation.
    /// confirmationSettingKey names a boolean setting that says whether to ask; a missing setting
    /// counts as true, so the dialog keeps appearing until the user opts out.
    /// </summary>
    private Task RemoveProgramLink(ProgramLinkViewModel programLink, string confirmationSettingKey)
    {
        // The owning task is the single TaskViewModel whose items contain a link equal to
        // programLink. No owner throws InvalidOperationException, and more than one owner makes
        // SingleOrDefault throw; both end up in _errorHandler.
        Result<Option<Task>> tryMakeConfirmTask = Prelude.TryCatch(() =>
        {
            // Поиск для проверки ассоциации программы с задачей
            return OptionExtensions.GetOrElse(FindViewModel<TaskViewModel>(ViewModel.Items, task =>
                    {
                        return task.Items.OfType<ProgramLinkViewModel>().Any(l => Equals(l, programLink));
                    }),
                    () => throw new InvalidOperationException())
                .AsOption()
                .Map(task =>
                {
                    // The dialog's checkbox starts as !isNeeded, which is false on this path.
                    // After the dialog the setting is saved as the inverse of the checkbox whether
                    // or not the user accepted, and the command is sent only when DialogResult is
                    // true. Example: ticking the box and cancelling saves "False" and sends
                    // nothing, and the next removal then sends RemoveProgramLinkFromTaskCommand at
                    // once without asking.
                    return _settingsProvider.LoadAs<bool>(confirmationSettingKey, CultureInfo.CurrentCulture)
                                            .AsOption()
                                            .OrElse(() => true)
                                            .IfElse(isNeeded => !isNeeded,
                                                    _ => _messageBus.Send(new RemoveProgramLinkFromTaskCommand(task.ProjectComponentUId, programLink.Order, programLink.ProgramName)), // No confirmation needed
                                                    isNeeded => ConfirmActionView.Show(new ConfirmActionPresenter(new ConfirmActionViewModel { Message                = string.Format(Resources.RemoveProgramLinkConfirmation, programLink.ProgramName), IsNotNeedConfirmation = !isNeeded }))
                                                                                 .AsOption()
                                                                                 .Map(result =>
                                                                                          _settingsProvider.Save(confirmationSettingKey, (!result.IsNotNeedConfirmation).ToString())
                                                                                                           .AsOption()
                                                                                                           .If(_ => result.DialogResult,
                                                                                                               _ => _messageBus.Send(new RemoveProgramLinkFromTaskCommand(task.ProjectComponentUId, programLink.Order, programLink.ProgramName)))))
                                            .Ignore();
                });
        });

        return tryMakeConfirmTask.MatchError(_errorHandler.Send);
    }

    /// <summary>
    /// Removes a tree item through a command built by createCommand from the item's
    /// ProjectComponentUId, its plugin URN and the device's ProjectComponentUId. It follows the
    /// same ask-or-send flow as RemoveProgramLink, with confirmationMessage formatted with the
    /// item's Name.
    /// </summary>
    private Task RemoveComponentWithConfirmation(NewProjectTreeItemViewModel   viewModel,
                                                 string      confirmationMessage,
                                                 string      confirmationSettingKey,
                                                 Func<Guid, Urn, Guid, Message> createCommand)
    {
        Result<Option<Task>> tryMakeConfirmTask = Prelude.TryCatch(() =>
        {
            // The predicate accepts every DeviceViewModel, so the tree must hold exactly one. None
            // throws InvalidOperationException here, and two or more make SingleOrDefault throw.
            return FindViewModelFromRoot<DeviceViewModel>(_ => true)
                .Match(
                    device =>
                    {
                        // An item without a plugin URN cannot be addressed by the command, so it
                        // throws instead of removing anything.
                        return viewModel.PluginUrn
                                        .Match(
                                             pluginUrn => createCommand(viewModel.ProjectComponentUId, pluginUrn, device.ProjectComponentUId),
                                             () => throw new InvalidOperationException())
                                        .AsOption()
                                        .Map(command =>
                                             {
                                                 // The command is built before the confirmation step,
                                                 // so the same instance is sent whether the prompt is
                                                 // skipped or accepted.
                                                 return _settingsProvider.LoadAs<bool>(confirmationSettingKey, CultureInfo.CurrentCulture)
                                                                         .AsOption()
                                                                         .OrElse(() => true)
                                                                         .IfElse(isNeeded => !isNeeded,
                                                                                 _ => _messageBus.Send(command), // No confirmation needed
                                                                                 isNeeded => ConfirmActionView.Show(new ConfirmActionPresenter(new ConfirmActionViewModel { Message                = string.Format(confirmationMessage, viewModel.Name), IsNotNeedConfirmation = !isNeeded }))
                                                                                                              .AsOption()
                                                                                                              .Map(result =>
                                                                                                                       _settingsProvider.Save(confirmationSettingKey, (!result.IsNotNeedConfirmation).ToString())
                                                                                                                                        .AsOption()
                                                                                                                                        .If(_ => result.DialogResult,
                                                                                                                                            _ => _messageBus.Send(command))))
                                                                         .Ignore();
                                             });
                    },
                    () => throw new InvalidOperationException());
        });

        return tryMakeConfirmTask.MatchError(_errorHandler.Send);
    }

    /// <summary>
    /// Sends an AddComponentCommand for connectableComponent, checking maxCount first when the
    /// parent matches either of the first two cases.
    /// </summary>
    private Task AddNewComponent(ConnectableComponent     connectableComponent, IComponentContainer parent,
                                 string      overFlowMessage, Option<int> maxCount)
    {
        Task<Result<Unit>> tryAddNewComponent = Prelude.TryCatch(() =>
        {
            // The first two handlers passed to parent.Match apply the same rule. A maxCount of
            // Some with a value above zero throws InvalidOperationException carrying
            // overFlowMessage, while None or a value of zero or less lets the command through.
            // Example: Some(2) fails, and Some(0) and None both send. The third handler sends
            // without looking at maxCount.
            return parent.Match(_ =>
                               {
                                   // Device
                                   return maxCount.Count(s => s > 0) > 0
                                       ? throw new InvalidOperationException(overFlowMessage)
                                       : _messageBus.Send(new AddComponentCommand(connectableComponent.PluginUrn, connectableComponent));
                               },
                               _ =>
                               {
                                   // Task
                                   return maxCount.Count(s => s > 0) > 0
                                       ? throw new InvalidOperationException(overFlowMessage)
                                       : _messageBus.Send(new AddComponentCommand(connectableComponent.PluginUrn, connectableComponent));
                               },
                               _ =>
                               {
                                   // Another
                                   return _messageBus.Send(new AddComponentCommand(connectableComponent.PluginUrn, connectableComponent));
                               });
        });

        // Success maps to an already completed task; only errors, including the overflow
        // exception, reach _errorHandler.Send.
        return tryAddNewComponent.Match(_ => Task.CompletedTask, _errorHandler.Send);
    }

    /// <summary>
    /// Adds a dropped program to a task at position order, within the task's optional MaxCount.
    /// </summary>
    private Task OnItemDroppedOnTask(ViewModelBase draggedItem, TaskViewModel task, int order)
    {
        Task<Result<Unit>> tryOnAddProgramToTask = Prelude.TryCatch(() =>
        {
            // The limit counts every child of the task plus the new one. Example: with MaxCount 4
            // and four items, 4 + 1 > 4 throws with CannotAddProgramDueLimit formatted with 4;
            // with three items the drop goes ahead.
            return task.MaxCount
                       .If(maxCount => task.Items.Count + 1 > maxCount, maxCount => throw new InvalidOperationException(string.Format(Resources.CannotAddProgramDueLimit, maxCount)))
                       .MatchAll(() =>
                       {
                           // Only a ProgramViewModel produces a command, sent as one-element
                           // arrays holding order and the program name. Any other dragged item
                           // completes without doing anything.
                           return draggedItem is ProgramViewModel program
                               ? _messageBus.Send(new AddProgramLinksToTaskCommand(task.ProjectComponentUId, [order], [program.Name]))
                               : Task.CompletedTask;
                       });
        });

        return tryOnAddProgramToTask.MatchError(_errorHandler.Send);
    }

    #endregion

    #region Tools

    /// <summary>
    /// Searches the whole tree from ViewModel.Items, with the same single-match rule as
    /// FindViewModel.
    /// </summary>
    private Option<T> FindViewModelFromRoot<T>(Func<T, bool> predicate)
    {
        return FindViewModel(ViewModel.Items, predicate);
    }

    private IEnumerable<T> FindViewModelsFromRoot<T>(Func<T, bool> predicate)
    {
        return FindViewModels(ViewModel.Items, predicate);
    }

    /// <summary>
    /// Flattens seed with GetNestedViewModelsFrom and returns the one item of type T that matches
    /// predicate. SingleOrDefault throws InvalidOperationException when more than one item matches,
    /// so callers depend on the tree holding at most one match.
    /// </summary>
    private static Option<T> FindViewModel<T>(IEnumerable<ViewModelBase> seed, Func<T, bool> predicate)
    {
        return GetNestedViewModelsFrom<T>(seed).SingleOrDefault(predicate);
    }

    /// <summary>
    /// The filter is lazy, so the tree is walked when the result is enumerated, not when this
    /// method returns.
    /// </summary>
    private static IEnumerable<T> FindViewModels<T>(IEnumerable<ViewModelBase> seed, Func<T, bool> predicate)
    {
        return GetNestedViewModelsFrom<T>(seed).Where(predicate);
    }


    /// <summary>
    /// Depth-first search for the container whose direct items include viewModel, compared with ==.
    /// Each item is compared before its own children are searched, and the first hit wins. The
    /// container passed in is never compared itself, and None comes back when nothing matches.
    /// </summary>
    private static Option<IComponentContainer> FindParentComponentContainer(ViewModelBase viewModel, IComponentContainer container)
    {
        foreach (ViewModelBase item in container.Items)
        {
            if (item == viewModel)
                return Prelude.Some(container);

            if (item is not IComponentContainer container2)
                continue;

            Option<IComponentContainer> findRes = FindParentComponentContainer(viewModel, container2);
            // A None from a sub-container means the scan goes on with the remaining siblings
            // rather than stopping.
            if (findRes != Prelude.None)
                return findRes;
        }

        return Prelude.None;
    }

    /// <summary>
    /// Returns the names of every task that holds a link to programName. Names are compared with
    /// string ==, which is ordinal and case-sensitive, and the result is evaluated lazily.
    /// </summary>
    private IEnumerable<string> GetLinkedToProgramTaskNames(string programName)
    {
        return FindViewModels<TaskViewModel>(ViewModel.Items, taskViewModel => taskViewModel.Items.OfType<ProgramLinkViewModel>().Any(programLink => programLink.ProgramName == programName))
              .Select(t => t.Name);
    }

    #endregion
}
