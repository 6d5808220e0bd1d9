/*
 * Shared project tree entry for program units such as functions and function blocks, keeping the
 * stored name, an edit buffer for renaming and a separate instance name.
 */
using FunctionalProgramming;
using System.Collections.Immutable;
using System;
using UniformResourceName;

namespace BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree
{
    public class PouComponentViewModel : NewProjectTreeItemViewModel, IEditableNameViewModel
    {
        public ImmutableArray<MenuItemViewModel> MenuItems { get; set; }

        /// <summary>
        /// Set to true at construction; only callers change it afterwards.
        /// </summary>
        public bool IsNameSynced { get => _isNameSynced; set => SetProperty(ref _isNameSynced, value); }
        private bool _isNameSynced;

        public string InstanceName { get => _instanceName; set => SetProperty(ref _instanceName, value); }
        private string _instanceName;

        /// <summary>
        /// The base takes the resource name third and the display name fourth, the reverse of this
        /// constructor's parameter order.
        /// </summary>
        internal PouComponentViewModel(
            Guid componentUId,
            string name,
            string displayName,
            Urn pluginUrn,
            string instanceName)
            : base(componentUId, name, pluginUrn, displayName)
        {
            // The edit buffer starts as the current name.
            EditableName = name;
            InstanceName = instanceName;
            IsNameSynced = true;
        }

        public string OriginalName { get => Name; set => Name = value; }

        public string? EditableName { get => _editableName; set => SetProperty(ref _editableName, value); }
        private string? _editableName;

        public bool IsEditing { get => _isEditing; set => SetProperty(ref _isEditing, value); }
        private bool _isEditing;
    }
}
