/*
 * Closes the dialog for choosing programs to link. Cancel returns an empty array, and save returns
 * the selected items as ProgramViewModel instances.
 */
using System.Collections;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.InteropServices;
using CommunityToolkit.Mvvm.ComponentModel;
using BrariTix.Infrastructure.Adapters.ViewModels.ProgramLinkAdding;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public sealed class ProgramLinkAddingPresenter : ObservableObject
{
    public ProgramLinkAddingViewModel AddingViewModel { get; init; }
    public CloseViewRequest<ImmutableArray<ProgramViewModel>> CloseViewCommand { get; }

    internal ProgramLinkAddingPresenter()
    {
        AddingViewModel = new(string.Empty, []);
        CloseViewCommand = new();
    }

    public void OnCancel()
    {
        CloseViewCommand.Execute(ImmutableArray<ProgramViewModel>.Empty);
    }

    public void OnSave(IList selectedItems)
    {
        // Every selected item must be a ProgramViewModel, or Cast throws InvalidCastException
        // while ToArray enumerates; the new array is then wrapped without copying.
        CloseViewCommand.Execute(ImmutableCollectionsMarshal.AsImmutableArray(selectedItems.Cast<ProgramViewModel>().ToArray()));
    }
}
