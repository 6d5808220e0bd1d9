using Dock.Model.Mvvm.Controls;
using BrariTix.Infrastructure.Properties;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public class PropertiesPresenter : Tool
{
	public PropertiesPresenter()
	{
		Id = "Properties";
		Title = Resources.PropertiesTabTitle;
	}
}
