/*
 * Part of ProjectTreePresenter; it places a communications view model under its device in the
 * project explorer. The method finds the device by comparing its ProjectComponentUId with the
 * component's DeviceComponentUId. On a match, it builds the view model, appends it to that
 * device's items, re-sorts the device's children and sets the modified flag. When nothing matches,
 * the tree and the flag are left unchanged.
 */
using AgentModel.Contract;
using Dock.Model.Mvvm.Controls;
using EditorModule.MessageSystem;
using FunctionalProgramming;
using BrariTix.Infrastructure.Adapters.Messages;
using BrariTix.Infrastructure.Adapters.Messages.ProjectTree;
using BrariTix.Infrastructure.DocumentsManaging;
using BrariTix.Infrastructure.DocumentsManaging.BrariTix;
using BrariTix.Infrastructure.DocumentsManaging.ProjectTree;
using PropertyModels.Extensions;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Timers;
using Application.Messages;
using CommunityToolkit.Mvvm.Input;
using DotnetApplicationSettings;
using LanguageServerProxy.Messages;
using MsBox.Avalonia.Enums;
using BrariTix.Infrastructure.Adapters.Messages.Targets;
using BrariTix.Infrastructure.Adapters.ViewModels;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTreeWindows;
using BrariTix.Infrastructure.OpenForm.ProjectTreeWindows;
using BrariTix.Infrastructure.Properties;
using ProjectBuilding.Messages;
using ProjectTree.Messages;
using UniformResourceName;
using ConnectableComponent = ProjectTree.Messages.ConnectableComponent;
using PouType = ProjectTree.Messages.PouType;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public sealed partial class ProjectTreePresenter : Tool, INameValidator, IAgent
{
    #region Methods

    private void AddTransportLayerProtocolToTree(CommunicationsComponent c)
    {
	    // The none branch is empty, so a communications component whose device is not in the tree
	    // is dropped silently.
	    ViewModel.FindOption(projectExplorer => projectExplorer.Devices
		    .FirstOrDefault(device => device.ProjectComponentUId == c.DeviceComponentUId))
	    .Match(some: device =>
		    {
			    // The Tap steps run in sequence. Adding comes first so that SortViewModels sees
			    // the new item, and the modified flag is set only after both.
			    Prelude.Some(CreateCommunicationViewModel(c))
				    .Tap((vm) => device.Items.Add(vm))
				    .Tap(_ => SortViewModels(device))
				    .Tap(_ => _isModified = true);
		    }, none: () =>
		    {
		    });
    }

    #endregion
}
