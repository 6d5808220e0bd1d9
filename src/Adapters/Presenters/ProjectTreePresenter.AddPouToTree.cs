/*
 * Handles an AddPouToTree message by finding the device node whose component id matches and adding
 * a program-unit node under it. The new node gets one context-menu entry per connectable component
 * in the message. The device's children are then re-sorted and the project is flagged as modified.
 * Any exception thrown along the way goes to OnException instead of escaping the handler.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using AgentModel.Contract;
using CommunityToolkit.Mvvm.Input;
using Dock.Model.Mvvm.Controls;
using FunctionalProgramming;
using BrariTix.Infrastructure.Adapters.Messages.ProjectTree;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;
using BrariTix.Infrastructure.Properties;

namespace BrariTix.Infrastructure.Adapters.Presenters;

[SuppressMessage("Style", "IDE0060:Remove unused parameter")]
[SuppressMessage("Style", "IDE0058:Expression value is never used")]
public sealed partial class ProjectTreePresenter :
    Tool,
    INameValidator,
    IAgent
{
    #region Handlers

    private async Task HandleAddPouToTree(AddPouToTree c)
    {
        // Every menu command shares one handler that is bound to the new unit's id, and the chosen
        // component arrives as the CommandParameter. canExecute disables all entries while online
        // mode is on. Sorting and setting _isModified come after the node is added, so the order
        // reflects the new unit.
        await FunctionalProgramming.Prelude
            .Try(() =>
                FindViewModelFromRoot<DeviceViewModel>(device => device.ProjectComponentUId == c.DeviceUId)
                    .Tap(device => FunctionalProgramming.Prelude
                        .Some<Func<ConnectableComponent, Task>>(component => OnAddToContainer(component, c.ComponentUId))
                        .Tap(
                            handler => device.Items.Add(new PouViewModel(
                                c.ComponentUId,
                                c.InstanceName,
                                c.ConnectableComponents
                                    .Select(component => new MenuItemViewModel
                                    {
                                        Header = string.Format(Resources.ProjectTreeContextMenu_Add,
                                            component.DisplayName),
                                        Command = new AsyncRelayCommand<ConnectableComponent>(handler,
                                            canExecute: _ => !ViewModel.IsOnlineModeEnabled),
                                        CommandParameter = component
                                    }).ToArray()
                                    .ToImmutableArray())))
                        .Tap(_ => SortViewModels(device))
                        .Tap(_ => _isModified = true)))
            .OnFailure(OnException);
    }

    #endregion

    private Task OnException(Exception exception) => _errorHandler.Send(exception);
}
