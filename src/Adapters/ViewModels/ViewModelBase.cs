/*
 * Base of the view models: property change notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace BrariTix.Infrastructure.Adapters.ViewModels;

public abstract class ViewModelBase : ObservableObject
{
}
