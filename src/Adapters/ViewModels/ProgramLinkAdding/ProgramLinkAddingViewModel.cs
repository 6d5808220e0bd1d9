/*
 * What the program selection dialog shows: its title and the programs that can be linked.
 */
namespace BrariTix.Infrastructure.Adapters.ViewModels.ProgramLinkAdding;

public sealed class ProgramLinkAddingViewModel : ViewModelBase
{
    public ProgramLinkAddingViewModel(string title, IEnumerable<ProgramViewModel> programs)
    {
        Title = title;
        Programs = programs.ToArray();
    }

    public string Title { get; }
    public IReadOnlyList<ProgramViewModel> Programs { get; }
}
