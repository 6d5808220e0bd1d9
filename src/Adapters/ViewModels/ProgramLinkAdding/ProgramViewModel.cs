/*
 * Holds one program's fixed name and its own copy of the linked task names in an observable list,
 * so bound views see later additions and removals.
 */
using System.Collections.ObjectModel;

namespace BrariTix.Infrastructure.Adapters.ViewModels.ProgramLinkAdding;

public sealed class ProgramViewModel : ViewModelBase
{
    public ProgramViewModel(string name, IEnumerable<string> linkedTaskNames)
    {
        Name = name;
        LinkedTaskNames = new ObservableCollection<string>(linkedTaskNames);
    }

    public string Name { get; }

    public ObservableCollection<string> LinkedTaskNames { get; }
}
