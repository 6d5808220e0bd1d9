/*
 * Backs a dialog for choosing programs to link and returns the choice through CloseViewCommand as
 * an immutable array. It starts with an empty adding view model. Cancel closes with an empty
 * array, and Save closes with the selected items.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using BrariTix.Infrastructure.Adapters.ViewModels.AddProgramLink;
using BrariTix.Infrastructure.Adapters.ViewModels.ProgramLinkAdding;
using System;
using System.Collections;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.InteropServices;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public sealed class ProgramLinkAddingPresenter : ObservableObject
{
    public ProgramLinkAddingViewModel AddingViewModel { get; init; }

    public CloseViewRequest<ImmutableArray<ProgramViewModel>> CloseViewCommand { get; }

    internal ProgramLinkAddingPresenter()
    {
        AddingViewModel = new(String.Empty, Array.Empty<ProgramViewModel>());

        CloseViewCommand = new();
    }

    public void OnCancel()
    {
        CloseViewCommand.Execute(ImmutableCollectionsMarshal.AsImmutableArray(Array.Empty<ProgramViewModel>()));
    }

    public void OnSave(IList selectedItems)
    {
        // Cast throws if any selected item is not a ProgramViewModel.
        var selected = selectedItems.Cast<ProgramViewModel>().ToList();

        var selectedArray = selected.ToArray();

        // AsImmutableArray wraps the newly made array without copying it, and no other reference
        // to that array is kept here.
        CloseViewCommand.Execute(ImmutableCollectionsMarshal.AsImmutableArray(selectedArray));
    }
}
