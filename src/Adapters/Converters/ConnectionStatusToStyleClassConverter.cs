/*
 * Answers whether a ConnectionStatus matches the style class named by the string parameter,
 * returning a bool for class bindings.
 */
using System;
using System.Globalization;
using Application;
using Avalonia.Data.Converters;

namespace BrariTix.Infrastructure.Adapters.Converters;

public class ConnectionStatusToStyleClassConverter : IValueConverter
{
  public object Convert(object? value, Type targetType, object? parameter,
    CultureInfo culture)
  {
    // A value that is not a ConnectionStatus gives false instead of throwing.
    if (value is not ConnectionStatus connectionStatus)
    {
      return false;
    }

    // An unknown or null parameter gives false. ConnectionFailed counts as Disconnected, so a
    // failed connection gets the disconnected style.
    return (parameter as string) switch
    {
      "Connected" => connectionStatus == ConnectionStatus.Connected,
      "Connecting" => connectionStatus == ConnectionStatus.Connecting,
      "Disconnected" => connectionStatus is ConnectionStatus.Disconnected or ConnectionStatus.ConnectionFailed,
      _ => false
    };
  }

  public object ConvertBack(object? value, Type targetType, object? parameter,
    CultureInfo culture)
  {
    throw new NotSupportedException();
  }
}
