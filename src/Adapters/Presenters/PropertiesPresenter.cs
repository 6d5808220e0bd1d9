/*
 * Dock tool pane for properties, with the fixed id "Properties" and a localized tab title.
 */
using Dock.Model.Mvvm.Controls;
using BrariTix.Infrastructure.Properties;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public class PropertiesPresenter : Tool
{
    #region Constructors

    public PropertiesPresenter()
    {
        Id = "Properties";
        Title = Resources.PropertiesTabTitle;
    }

    #endregion
}
