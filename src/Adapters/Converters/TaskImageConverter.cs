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

    // The online-mode flag comes first and the running flag second. Outside online mode the default
    // image wins whatever the running flag is: (false, true) gives DefaultImage, (true, true) gives
    // RunningImage.
    bool isOnlineMode = values[0] is bool online && online;
    bool isRunning = values[1] is bool running && running;

    if (!isOnlineMode)
      return DefaultImage;

    return isRunning ? RunningImage : SuspendedImage;
  }
}
