/*
 * Answers a yes-or-no question about a ConnectionStatus, with the converter parameter naming which
 * state group to test, so one converter can drive several boolean bindings.
 */
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace BrariTix.Infrastructure.Adapters.Converters
{
    public class ConnectionStatusToStyleClassConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ConnectionStatus status;
            if (value is ConnectionStatus status1)
            {
                status = status1;
            }
            else
            {
                // Values that are not a status, including null, count as not matching any group.
                return false;
            }

            // The parameter selects the test: "Disconnected" covers both NotConnected and
            // ConnectionFailed, so a failed status with parameter "Disconnected" yields true; a
            // null or unknown parameter yields false.
            return (parameter as string) switch
            {
                "Connected" => status == ConnectionStatus.Connected,
                "Connecting" => status == ConnectionStatus.ConnectionStarted,
                "Disconnected" => status is ConnectionStatus.NotConnected
                or ConnectionStatus.ConnectionFailed,
                _ => false,
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
