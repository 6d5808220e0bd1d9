/*
 * Picks a task icon from two bound flags, using optional images that may be null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace BrariTix.Infrastructure.Adapters.Converters;

public class TaskImageConverter : IMultiValueConverter
{
  public IImage? DefaultImage { get; set; }
  public IImage? RunningImage { get; set; }
  public IImage? SuspendedImage { get; set; }

  public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
  {
    if (values.Count < 2)
      return null;

    // The error flag comes first and the links flag second. With no error the default image wins
    // whatever the links are: (false, true) gives DefaultImage, (true, true) gives RunningImage.
    bool isError = values[0] is bool b && b;
    bool hasLinks = values[1] is bool hl && hl;

    if (!isError)
      return DefaultImage;

    return hasLinks ? RunningImage : SuspendedImage;
  }
}
