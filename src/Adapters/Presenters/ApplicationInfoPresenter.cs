/*
 * Fills the application info dialog from an ApplicationInfoLoaded message received through its own
 * agent, and closes the dialog through CloseViewCommand. Each component is routed by group name.
 * Plugins, extensions and build components are inserted into the matching view model collection in
 * ordinal name order. A component in the application group becomes ViewModel.Application. Send and
 * Stop forward to the inner agent, so other code drives the presenter as an IAgent.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using AgentModel;
using AgentModel.Contract;
using Application.Messages;
using FunctionalProgramming;
using BrariTix.Infrastructure.Adapters.Validators;
using BrariTix.Infrastructure.Adapters.ViewModels;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public sealed class ApplicationInfoPresenter : IAgent
{
    private readonly IAgent _self;

    public ApplicationInfoViewModel ViewModel { get; }

    public CloseViewRequest<Unit> CloseViewCommand { get; }

    public ApplicationInfoPresenter(IAgent<Exception> errorHandler)
    {
        var registrator = new MessageRegistrator(Name);
        // Handlers run on the synchronization context that is current during construction, so the
        // presenter must be created on a thread that has one, such as the UI thread, where the
        // bound collections may be changed.
        _self = Agent.Start(Name, registrator.Handle, errorHandler.Send, scheduler: TaskScheduler.FromCurrentSynchronizationContext());
        ViewModel = new ApplicationInfoViewModel();
        CloseViewCommand = new CloseViewRequest<Unit>();
        registrator.RegisterHandler<ApplicationInfoLoaded>(Handle);
    }

    public void OnCancel() => CloseViewCommand.Execute(Unit.Default);

    private void Handle(ApplicationInfoLoaded msg)
    {
        msg.ComponentsInfo.ForEach(componentInfo =>
        {
            GetGroupCollection(componentInfo).Match(group =>
            {
                Prelude.Some()
                       .Map(_ =>
                                   {
                                       // Takes the index of the first entry whose Name sorts
                                       // ordinally after the new one, or the list's end. Example:
                                       // with "Alpha" and "Gamma", "Beta" goes to index 1, and an
                                       // equal name lands after the existing ones.
                                       var position = group.Select((data, index) => new { data, index })
                                                        .FirstOrDefault(x => string.CompareOrdinal(x.data.Name, componentInfo.Name) > 0)?.index
                                                ?? group.Count;
                                       return (group, position);
                                   })
                       .Tap(tuple => tuple.group.Insert(tuple.position, componentInfo));
            }, () =>
            {
                // Components outside the three groups are kept only when their group is the
                // application group; all others are dropped.
                Prelude.Some()
                       .Where(_ => string.Equals(componentInfo.GroupName, Application.Properties.Resources.ApplicationComponentGroupName_AltaIDE))
                       .Tap(_ => ViewModel.Application = componentInfo);
            });
        });
    }

    private Option<System.Collections.ObjectModel.ObservableCollection<Application.BoundaryObjects.ApplicationComponentData>> GetGroupCollection(
        Application.BoundaryObjects.ApplicationComponentData componentInfo)
    {
        var groupName = componentInfo.GroupName;
        // Group names are compared ordinally, so case must match the resource strings exactly.
        if(string.Equals(groupName, Application.Properties.Resources.ApplicationComponentGroupName_Plugins, StringComparison.Ordinal))
        {
            return ViewModel.Plugins.AsOption();
        }

        if(string.Equals(groupName, Application.Properties.Resources.ApplicationComponentGroupName_Extensions, StringComparison.Ordinal))
        {
            return ViewModel.Extensions.AsOption();
        }

        if(string.Equals(groupName, Application.Properties.Resources.ApplicationComponentGroupName_BuildComponents, StringComparison.Ordinal))
        {
            return ViewModel.BuildComponents.AsOption();
        }

        return default(System.Collections.ObjectModel.ObservableCollection<Application.BoundaryObjects.ApplicationComponentData>).AsOption();
    }

    public Task Send(object message) => _self.Send(message);

    public StopWaiting Stop() => _self.Stop();

    public string Name => Agent.NameFromType<ApplicationInfoPresenter>();
}
