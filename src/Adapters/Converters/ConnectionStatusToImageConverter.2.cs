/*
 * Maps a ConnectionStatus value to one of four images that the consumer must supply as required
 * properties. Convert throws NotSupportedException for unexpected input: a target type that cannot
 * hold an IImage, a value that is not a ConnectionStatus, or a status outside the four handled
 * cases. Converting back is never supported.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace BrariTix.Infrastructure.Adapters.Converters
{
    public class ConnectionStatusToImageConverter : IValueConverter
    {
        public required IImage NotConnectedImageSource { get; set; }
        public required IImage ConnectionStartedImageSource { get; set; }
        public required IImage ConnectedImageSource { get; set; }
        public required IImage ConnectionFailedImageSource { get; set; }

        public object Convert(object value, Type targetType, 
            object parameter, CultureInfo culture)
        {
            ConnectionStatus status;
            // Both checks must pass; for example, a string value or a string target type ends in
            // the exception below instead of a null result.
            if (targetType.IsAssignableTo(typeof(IImage))
                && value is ConnectionStatus status1)
            {
                status = status1;
            }
            else
            {
                throw new NotSupportedException();
            }

            // Each status picks its own image, so ConnectionFailed returns
            // ConnectionFailedImageSource; an undefined enum value cast from an integer hits the
            // discard arm and throws.
            IImage converted = status switch
            {
                ConnectionStatus.NotConnected => NotConnectedImageSource,
                ConnectionStatus.ConnectionStarted => ConnectionStartedImageSource,
                ConnectionStatus.ConnectionFailed => ConnectionFailedImageSource,
                ConnectionStatus.Connected => ConnectedImageSource,
                _ => throw new NotSupportedException()
            };
            return converted;
        }

        public object ConvertBack(object value, Type targetType, 
            object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
