/*
 * Picks one of two required images from a bound bool. It converts one way only.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace BrariTix.Infrastructure.Adapters.Converters;

public class BooleanToImageConverter : IValueConverter
{
  public required IImage TrueImageSource { get; set; }
  public required IImage FalseImageSource { get; set; }

  public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
  {
    // Any non-bool value, null included, yields null. True gives TrueImageSource and false gives
    // FalseImageSource.
    if (value is bool b)
    {
      return !b ? FalseImageSource : TrueImageSource;
    }

    return null;
  }

  public object ConvertBack(object? value, Type targetType, object? parameter,
    CultureInfo culture)
  {
    throw new NotSupportedException();
  }
}
