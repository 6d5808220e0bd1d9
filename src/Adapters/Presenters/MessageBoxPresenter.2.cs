/*
 * Turns an application-level message description into a call on the injected message-box service.
 * The button choice becomes one of three prebuilt button lists, and the image choice becomes a
 * message-box icon. Content, header and owner window are passed through unchanged. The button
 * lists are static, so every call reuses the same instances.
 */
using System.Collections.Generic;
using Application.Messages;
using Avalonia.Controls;
using MsBox.Avalonia.Enums;
using MsBox.Avalonia.Models;
using Alta.Themes.Properties;
using System.Threading.Tasks;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public class MessageBoxPresenter
{
    private IShowMessage _showMessage;

    public MessageBoxPresenter(IShowMessage showMessage)
    {
        _showMessage = showMessage;
    }

    internal Task<ButtonResult> ShowMessage(MessageData msg, Window? owner)
    {
        return _showMessage.Show(msg.Content, From(msg.Buttons), From(msg.Images), msg.Header, owner);
    }

    /// <summary>
    /// Any value other than YesNo or YesNoCancel, including Ok and undefined enum values, falls
    /// back to the single Ok button.
    /// </summary>
    private static IEnumerable<ButtonDefinition> From(MessageBoxButtons b)
    {
        switch (b)
        {
            case MessageBoxButtons.YesNo:
                return _yesNoButtons;
            case MessageBoxButtons.YesNoCancel:
                return _yesNoCancelButtons;
            default:
                return OkButtons;
        }
    }

    /// <summary>
    /// Information and any value not listed here yield the Info icon.
    /// </summary>
    private static Icon From(MessageBoxImages images)
    {
        switch (images)
        {
            case MessageBoxImages.Information:
                return Icon.Info;
            case MessageBoxImages.Error:
                return Icon.Warning;
            default:
                return Icon.Info;
        }
    }

    /// <summary>
    /// This list is internal rather than private, so code outside this class can reuse it; its only
    /// button is marked as the default.
    /// </summary>
    internal static readonly IReadOnlyCollection<ButtonDefinition> OkButtons = [
        new ButtonDefinition
        {
            Name = Resources.MessageBoxButton_Ok,
            IsDefault = true
        }
    ];

    private static readonly IReadOnlyCollection<ButtonDefinition> _yesNoButtons = [
        new ButtonDefinition
        {
            Name = Resources.MessageBoxButton_Yes,
            IsDefault = true
        },
        new ButtonDefinition { Name = Resources.MessageBoxButton_No}
    ];

    /// <summary>
    /// Yes is the default button and Cancel is flagged as the cancel button, while No has neither
    /// flag.
    /// </summary>
    private static readonly IReadOnlyCollection<ButtonDefinition> _yesNoCancelButtons = [
        new ButtonDefinition
        {
            Name = Resources.MessageBoxButton_Yes,
            IsDefault = true
        },
        new ButtonDefinition
        {
            Name = Resources.MessageBoxButton_No
        },
        new ButtonDefinition
        {
            Name = Resources.MessageBoxButton_Cancel,
            IsCancel = true
        }
    ];
}
