/*
 * Turns back-end data into the project tree's view data: connectable components, SVG icons, and
 * the confirmation dialog's answer.
 */
using System.Collections.Immutable;
using Application;
using Avalonia.Media;
using Avalonia.Svg;
using BrariTix.Infrastructure.Adapters.ViewModels;
using ProjectTree.Messages;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

namespace BrariTix.Infrastructure.Adapters;

internal static class Translator
{
    /// <summary>
    /// Copies the display name and plugin URN into the view-side type.
    /// </summary>
    public static ConnectableComponent From(ConnectableComponentData data) => new(data.DisplayName, data.PluginUrn);

    /// <summary>
    /// Converts the items in order; an empty sequence gives an empty array.
    /// </summary>
    public static ImmutableArray<ConnectableComponent> From(IEnumerable<ConnectableComponentData> data) =>
        data.Select(From).ToImmutableArray();

    /// <summary>
    /// A default or empty array gives null, meaning no icon; otherwise the bytes are read as UTF-8
    /// text and loaded as SVG.
    /// </summary>
    public static IImage? To(ImmutableArray<byte> svg) =>
        svg.IsDefaultOrEmpty ? null : new SvgImage { Source = SvgSource.LoadFromSvg(System.Text.Encoding.UTF8.GetString(svg.AsSpan())) };

    /// <summary>
    /// Carries the dialog's answer and the don't-ask-again flag.
    /// </summary>
    public static ConfirmationResult From(ConfirmActionViewModel model) => new(model.DialogResult, model.IsNotNeedConfirmation);
}
