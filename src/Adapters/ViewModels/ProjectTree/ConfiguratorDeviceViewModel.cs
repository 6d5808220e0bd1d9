/*
 * Project tree entry for a configurable device that supports in-place renaming and ordering.
 */
using FunctionalProgramming;
using System.Collections.Immutable;
using System;
using UniformResourceName;

namespace BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree
{
    public class ConfiguratorDeviceViewModel : NewProjectTreeItemViewModel, IOrderable, IEditableNameViewModel
    {
        public ImmutableArray<MenuItemViewModel> MenuItems { get; set; }

        public ConfiguratorDeviceViewModel(
            Guid projectComponentUId,
            string name,
            Option<Urn> editorUrn,
            string displayName)
            : base(projectComponentUId, name, editorUrn, displayName)
        {
            // The edit buffer starts as the current name, and IsEditing stays false until a caller
            // sets it.
            EditableName = name;
            // Starts empty rather than as a default array, because a default array throws when it
            // is enumerated.
            MenuItems = ImmutableArray<MenuItemViewModel>.Empty;
            // Every device reports order 1, and Order has no setter, so this value stays fixed.
            Order = 1;
        }

        public int Order { get; }

        public string OriginalName { get => Name; set => Name = value; }

        public string? EditableName { get => _editableName; set => SetProperty(ref _editableName, value); }
        private string? _editableName;

        public bool IsEditing { get => _isEditing; set => SetProperty(ref _isEditing, value); }
        private bool _isEditing;
    }
}
