/*
 * Turns a sequence of names into one comma-separated string for display, dropping null, empty or
 * whitespace-only entries; anything that is not a string sequence becomes an empty string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia.Data.Converters;

namespace BrariTix.Infrastructure.Adapters.Converters
{
    public class LinkedTaskNamesToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not IEnumerable<string> names)
            {
                return string.Empty;
            }

            // For the names "Init", " ", null and "Run", the filter keeps two names and the result
            // is "Init, Run".
            var filtered = names.Where(item => !string.IsNullOrWhiteSpace(item)).ToList();
            return filtered.Count == 0 ? string.Empty : string.Join(", ", filtered);
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
