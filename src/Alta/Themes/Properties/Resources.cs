/*
 * The button texts of message boxes.
 */
namespace Alta.Themes.Properties;

public static class Resources
{
    public static string MessageBoxButton_Ok => BrariTix.Infrastructure.Properties.Resources.MessageBoxButton_Ok;
    public static string MessageBoxButton_Yes => BrariTix.Infrastructure.Properties.Resources.MessageBoxButton_Yes;
    public static string MessageBoxButton_No => BrariTix.Infrastructure.Properties.Resources.MessageBoxButton_No;
    public static string MessageBoxButton_Cancel => BrariTix.Infrastructure.Properties.Resources.MessageBoxButton_Cancel;
}
