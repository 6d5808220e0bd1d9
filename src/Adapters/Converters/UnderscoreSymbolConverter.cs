/*
 * Doubles every underscore in bound text, so my_task becomes my__task. Values that are not strings
 * pass through unchanged.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace BrariTix.Infrastructure.Adapters.Converters;

public class UnderscoreSymbolConverter: IValueConverter
{
  public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
  {
    if (value is not string text)
      return value;

    // Each underscore is replaced separately, so an existing pair is also doubled: a__b becomes
    // a____b.
    return text.Replace("_", "__");
  }

  public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
  {
    throw new NotSupportedException();
  }
}
