/*
 * Chooses between a normal image and an error image, depending on whether the bound value has any
 * text.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace BrariTix.Infrastructure.Adapters.Converters
{
    public sealed class UartImageConverter : IValueConverter
    {
        public required IImage UartImage { get; set; }

        public required IImage UartWithErrorImage { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value whose ToString is non-empty selects the error image, for example "timeout"
            // or even the number 0; null or an empty string keeps the normal image.
            if (!string.IsNullOrEmpty(value?.ToString()))
            {
                return UartWithErrorImage;
            }

            return UartImage;
        }

        public object ConvertBack(object value, Type targetType, 
            object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
