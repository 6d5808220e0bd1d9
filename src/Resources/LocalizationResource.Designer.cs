using System.Reflection;
using System.Resources;

namespace BrariTix.Infrastructure.Resources;

internal class LocalizationResource
{
    private static System.Resources.ResourceManager resourceMan;

    private static global::System.Globalization.CultureInfo resourceCulture;

    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal static System.Resources.ResourceManager ResourceManager
    {
        get
        {
            if (object.ReferenceEquals(resourceMan, null))
            {
                System.Resources.ResourceManager temp = new System.Resources.ResourceManager("BrariTix.Infrastructure.Resources.LocalizationResource", typeof(LocalizationResource).GetTypeInfo().Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
    }

    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal static global::System.Globalization.CultureInfo Culture
    {
        get
        {
            return resourceCulture;
        }
        set
        {
            resourceCulture = value;
        }
    }

    internal static string Community_TopMenu_Location_CommunityFolder
    {
        get
        {
            return ResourceManager.GetString("Community_TopMenu_Location_CommunityFolder", resourceCulture);
        }
    }

    internal static string Community_TopMenu_Location_ConsoleWindow
    {
        get
        {
            return ResourceManager.GetString("Community_TopMenu_Location_ConsoleWindow", resourceCulture);
        }
    }

    internal static string Community_TopMenu_Name
    {
        get
        {
            return ResourceManager.GetString("Community_TopMenu_Name", resourceCulture);
        }
    }
}
