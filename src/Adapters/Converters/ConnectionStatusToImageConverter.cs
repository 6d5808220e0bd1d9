/*
 * Maps a device ConnectionStatus to one of four required images for image bindings. Converting
 * back is not supported.
 */
using System;
using System.Globalization;
using Application;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace BrariTix.Infrastructure.Adapters.Converters;

public class ConnectionStatusToImageConverter : IValueConverter
{
  public required IImage NotConnectedImageSource { get; set; }
  public required IImage ConnectionStartedImageSource { get; set; }
  public required IImage ConnectedImageSource { get; set; }
  public required IImage ConnectionFailedImageSource { get; set; }

  public object Convert(object? value, Type targetType, object? parameter,
    CultureInfo culture)
  {
    // Throws rather than returning a fallback when the target type is not an IImage or the value
    // is not a ConnectionStatus, null included.
    if (!targetType.IsAssignableTo(typeof(IImage)) || value is not ConnectionStatus connectionStatus)
    {
      throw new NotSupportedException();
    }

    // ConnectionFailed gets its own image here, while the style class converter groups it with
    // Disconnected. Any other enum value throws.
    return connectionStatus switch
    {
      ConnectionStatus.Disconnected => NotConnectedImageSource,
      ConnectionStatus.Connecting => ConnectionStartedImageSource,
      ConnectionStatus.ConnectionFailed => ConnectionFailedImageSource,
      ConnectionStatus.Connected => ConnectedImageSource,
      _ => throw new NotSupportedException(),
    };
  }

  public object ConvertBack(object? value, Type targetType, object? parameter,
    CultureInfo culture)
  {
    throw new NotSupportedException();
  }
}
