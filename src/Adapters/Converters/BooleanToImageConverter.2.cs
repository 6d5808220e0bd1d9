/*
 * Picks one of two images from a boolean binding value; both images are required properties, so
 * they must be set when the converter is created, and conversion only runs one way.
 */
using Avalonia.Data.Converters;
using Avalonia.Media;
using System;
using System.Globalization;

namespace BrariTix.Infrastructure.Adapters.Converters
{
    public class BooleanToImageConverter : IValueConverter
    {
        public required IImage TrueImageSource { get; set; }

        public required IImage FalseImageSource { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a bool, including null, skips both branches and yields null
            // rather than either image.
            if (value is bool status)
            {
                if (status == false)
                {
                    return FalseImageSource;
                }

                return TrueImageSource;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
