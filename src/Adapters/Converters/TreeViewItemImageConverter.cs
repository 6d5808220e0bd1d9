/*
 * Picks a tree item icon from a ProjectTreeNodeMessage message type. It converts one way only.
 */
using System;
using System.Globalization;
using Application;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace BrariTix.Infrastructure.Adapters.Converters;

public sealed class TreeViewItemImageConverter : IValueConverter
{
  public IImage DefaultImage { get; set; }
  public IImage WarningImage { get; set; }
  public IImage ErrorImage { get; set; }

  public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
  {
    // Error and Warning get their own images. Any other message type, and any value that is not a
    // message type (null included), falls back to DefaultImage.
    if (value is ProjectTreeNodeMessage.MessageType messageType)
    {
      return messageType switch
      {
        ProjectTreeNodeMessage.MessageType.Error => ErrorImage,
        ProjectTreeNodeMessage.MessageType.Warning => WarningImage,
        _ => DefaultImage
      };
    }

    return DefaultImage;
  }

  public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
  {
    throw new NotSupportedException();
  }
}
