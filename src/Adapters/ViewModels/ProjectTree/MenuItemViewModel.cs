/*
 * One entry of a tree node's context menu.
 */
using System.Windows.Input;
using Avalonia.Input;

namespace BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

public sealed class MenuItemViewModel
{
    public string Header { get; set; } = string.Empty;
    public ICommand? Command { get; set; }
    public object? CommandParameter { get; set; }
    public KeyGesture? InputGesture { get; set; }
}
