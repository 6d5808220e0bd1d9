/*
 * Keeps the scroll viewer at its bottom whenever entries are added to the output presenter's
 * inline collection. The presenter is read from the viewer's data context when the viewer attaches
 * to the visual tree and again when it detaches. So the detach step unsubscribes from whichever
 * presenter is the data context at that moment.
 */
using System.Collections.Specialized;
using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;
using FunctionalProgramming;
using BrariTix.Infrastructure.Adapters.Presenters;

namespace BrariTix.Infrastructure.Details.Behaviors;

/// <summary>
/// Automatically scrolls to the bottom of the associated <see cref="ScrollViewer"/>
/// when new content is added to the <see cref="OutputPresenter"/>'s <see cref="OutputPresenter.InlineCollection"/>.
/// </summary>
internal sealed class ScrollViewerAutoScrollBehaviour : Behavior<ScrollViewer>
{
    /// <inheritdoc />
    protected override void OnAttachedToVisualTree()
    {
        GetPresenter().Tap(presenter => presenter.InlineCollection.CollectionChanged += InlineCollectionOnCollectionChanged);
    }

    /// <inheritdoc />
    protected override void OnDetachedFromVisualTree()
    {
        GetPresenter().Tap(presenter => presenter.InlineCollection.CollectionChanged -= InlineCollectionOnCollectionChanged);
    }

    private void InlineCollectionOnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Only additions scroll; removals, replacements and resets leave the scroll position as it
        // is.
        if (e.Action is NotifyCollectionChangedAction.Add)
        {
            AssociatedObject?.ScrollToEnd();
        }
    }

    private Option<OutputPresenter> GetPresenter()
    {
        // Wraps the associated viewer and casts its data context to OutputPresenter; the cast
        // yields null for any other data context.
        return AssociatedObject.AsOption().Map(viewer => viewer.DataContext as OutputPresenter);
    }
}
