/*
 * Joins a bound sequence of task names into one comma-separated label.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia.Data.Converters;

namespace BrariTix.Infrastructure.Adapters.Converters;

public class LinkedTaskNamesToStringConverter : IValueConverter
{
  public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
  {
    if (value is not IEnumerable<string> list)
      return string.Empty;

    // Null, empty and whitespace names are dropped first, so A, blank, B becomes "A, B". Input
    // that is not a string sequence, or is empty after cleaning, gives an empty string.
    var cleaned = list.Where(item => !string.IsNullOrWhiteSpace(item)).ToList();
    if (cleaned.Count == 0)
      return string.Empty;

    return string.Join(", ", cleaned);
  }

  public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
  {
    throw new NotSupportedException();
  }
}
