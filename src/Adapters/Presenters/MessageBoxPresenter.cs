/*
 * Turns an application message description into a platform message box. ShowMessage picks the
 * warning or information box from the message's image, and maps its button set onto one of three
 * static, localized button lists. It then hands both to the injected IShowMessage, so every call
 * reuses the same button definitions.
 */
using System.Collections.Immutable;
using Application.Messages;
using Avalonia.Controls;
using MsBox.Avalonia.Enums;
using MsBox.Avalonia.Models;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public class MessageBoxPresenter(IShowMessage showMessage)
{
    private IShowMessage _showMessage = showMessage;

    /// <summary>
    /// Also the fallback for every button value other than YesNo and YesNoCancel, including values
    /// added later to the enum.
    /// </summary>
    internal readonly static IReadOnlyCollection<ButtonDefinition> OkButtons =
    [
        new ButtonDefinition
        {
            Name = Alta.Themes.Properties.Resources.MessageBoxButton_Ok,
            IsDefault = true
        }
    ];
    private readonly static IReadOnlyCollection<ButtonDefinition> _yesNoButtons = [
        new ButtonDefinition
        {
            Name = Alta.Themes.Properties.Resources.MessageBoxButton_Yes,
            IsDefault = true
        },
        new()
        {
            Name = Alta.Themes.Properties.Resources.MessageBoxButton_No,
        },
    ];
    private readonly static IReadOnlyCollection<ButtonDefinition> _yesNoCancelButtons = [
        new ButtonDefinition
        {
            Name = Alta.Themes.Properties.Resources.MessageBoxButton_Yes,
            IsDefault = true
        },
        new()
        {
            Name = Alta.Themes.Properties.Resources.MessageBoxButton_No,
        },
        new()
        {
            Name = Alta.Themes.Properties.Resources.MessageBoxButton_Cancel,
            IsCancel = true
        },
    ];

    internal Task<ButtonResult> ShowMessage(MessageData msg, Window owner)
    {
        // Only the Warning image selects the warning box; every other image value shows the
        // information box.
        return msg is { Image: MessageBoxImages.Warning }
            ? _showMessage.ShowWarning(msg.Content, From(msg.Buttons), msg.Header, owner)
            : _showMessage.ShowInformation(msg.Content, From(msg.Buttons), msg.Header, owner);
    }

    private static IEnumerable<ButtonDefinition> From(MessageBoxButtons buttons)
    {
        return buttons switch
        {
            MessageBoxButtons.YesNo => _yesNoButtons,
            MessageBoxButtons.YesNoCancel => _yesNoCancelButtons,
            _ => OkButtons,
        };
    }
}
