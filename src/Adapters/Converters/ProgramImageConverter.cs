/*
 * Chooses a program icon from two bound flags: whether the program has links and whether it has an
 * error. It picks among four required images.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace BrariTix.Infrastructure.Adapters.Converters;

public class ProgramImageConverter : IMultiValueConverter
{
  public required IImage ProgramWithLinkImage { get; set; }
  public required IImage ProgramWithoutLinksImage { get; set; }
  public required IImage ProgramWithLinkWarningImage { get; set; }
  public required IImage ProgramWithoutLinksWarningImage { get; set; }

  public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
  {
    // Fewer than two values gives null. Any values beyond the first two are ignored.
    if (values.Count < 2)
      return null;

    // values[0] is the link flag and values[1] the error flag.
    // A null or non-bool value counts as false.
    var hasLinks = values[0] is bool linked && linked;
    var isError = values[1] is bool error && error;

    return (isError, hasLinks) switch
    {
      (true, true) => ProgramWithLinkWarningImage,
      (false, true) => ProgramWithLinkImage,
      (true, false) => ProgramWithoutLinksWarningImage,
      (false, false) => ProgramWithoutLinksImage,
    };
  }
}
