/*
 * Doubles every underscore in a string, so the text shows literally where Avalonia reads a single
 * underscore as an access-key marker; values that are not strings pass through unchanged.
 */
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace BrariTix.Infrastructure.Adapters.Converters
{
    public class UnderscoreSymbolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // For example, "COM_PORT_1" becomes "COM__PORT__1".
            return value is string str ? str.Replace("_", "__") : value;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
