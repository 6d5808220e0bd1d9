/*
 * Starts a drag-and-drop of a context object from the attached control once the left button has
 * been pressed on a control sharing its data context and the pointer has then moved past the
 * horizontal or vertical threshold. The pressed handler records the start point and the press
 * event and sets _lock and _captured. The moved handler measures the distance and clears _lock so
 * one press begins at most one drag. It then wraps DoDragDrop in the Handler's before and after
 * hooks. Release and capture loss reset this state, and the stored press event is what the drag
 * API receives as its trigger.
 */
using System;
using Avalonia;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Xaml.Interactions.DragAndDrop;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace BrariTix.Infrastructure.Adapters.Behaviors;

public class DragBehavior : ContextDragBehavior
{
    private Point _dragStartPoint;
    private PointerPressedEventArgs _triggerEvent;
    private bool _lock;
    private bool _captured;

    protected override void OnAttachedToVisualTree()
    {
        AssociatedObject?.AddHandler(InputElement.PointerPressedEvent, AssociatedObject_PointerPressed);
        // Release, move and capture-lost handlers also listen on the tunnel and bubble routes, so
        // events raised on child controls reach them.
        AssociatedObject?.AddHandler(InputElement.PointerReleasedEvent, AssociatedObject_PointerReleased,
            RoutingStrategies.Direct | RoutingStrategies.Tunnel | RoutingStrategies.Bubble);
        // The moved handler returns a Task, so it is wrapped in an explicit Func; the removal
        // builds a delegate over the same method and instance, which compares equal and so
        // unregisters it.
        AssociatedObject?.AddHandler(InputElement.PointerMovedEvent,
            new Func<object, PointerEventArgs, Task>(AssociatedObject_PointerMoved),
            RoutingStrategies.Direct | RoutingStrategies.Tunnel | RoutingStrategies.Bubble);
        AssociatedObject?.AddHandler(InputElement.PointerCaptureLostEvent, AssociatedObject_CaptureLost,
            RoutingStrategies.Direct | RoutingStrategies.Tunnel | RoutingStrategies.Bubble);
    }

    protected override void OnDetachedFromVisualTree()
    {
        AssociatedObject?.RemoveHandler(InputElement.PointerPressedEvent, AssociatedObject_PointerPressed);
        AssociatedObject?.RemoveHandler(InputElement.PointerReleasedEvent, AssociatedObject_PointerReleased);
        AssociatedObject?.RemoveHandler(InputElement.PointerMovedEvent,
            new Func<object, PointerEventArgs, Task>(AssociatedObject_PointerMoved));
        AssociatedObject?.RemoveHandler(InputElement.PointerCaptureLostEvent, AssociatedObject_CaptureLost);
    }


    [ExcludeFromCodeCoverage]
    private static async Task DoDragDrop(PointerPressedEventArgs triggerEvent, object value)
    {
        var dragData = new DataTransfer();
        // The value goes in under the in-process format named by ContextDropBehaviorBase, so a
        // drop behavior in the same process can read the object back.
        dragData.Add(DataTransferItem.Create(DataFormat.CreateInProcessFormat<object>(ContextDropBehaviorBase.ContextDataTransferFormat.Identifier), value));

        // Modifiers are checked in order: Alt gives Link, then Shift gives Move, then Control
        // gives Copy, and no modifier gives Move; Ctrl+Shift therefore yields Move because Shift
        // is tested first.
        var allowedEffects = DragDropEffects.None;

        if (triggerEvent.KeyModifiers.HasFlag(KeyModifiers.Alt))
        {
            allowedEffects |= DragDropEffects.Link;
        }
        else
        {
            if (triggerEvent.KeyModifiers.HasFlag(KeyModifiers.Shift))
            {
                allowedEffects |= DragDropEffects.Move;
            }
            else
            {
                if (triggerEvent.KeyModifiers.HasFlag(KeyModifiers.Control))
                {
                    allowedEffects |= DragDropEffects.Copy;
                }
                else
                {
                    allowedEffects |= DragDropEffects.Move;
                }
            }
        }

        await Avalonia.Input.DragDrop.DoDragDropAsync(triggerEvent, dragData, allowedEffects);
    }

    /// <summary>
    /// Clears the pending press and the lock but leaves _captured, which each caller resets itself.
    /// </summary>
    private void Released()
    {
        _triggerEvent = null;
        _lock = false;
    }

    private void AssociatedObject_PointerPressed(object sender, PointerPressedEventArgs e)
    {
        if (IsEnabled == false)
        {
            return;
        }

        var pointerProperties = e.GetCurrentPoint(AssociatedObject).Properties;
        if (!pointerProperties.IsLeftButtonPressed)
        {
            return;
        }

        var item = e.Source as Avalonia.Controls.Control;

        // The press must come from a control whose DataContext is the same reference as the
        // attached object's; presses on children bound to other data are ignored.
        if (item is null || AssociatedObject?.DataContext != item.DataContext)
        {
            return;
        }

        // A press on an already selected item, whether the item, its parent or a logical ancestor
        // is selectable, is marked handled; presses on unselected items stay unhandled for other
        // handlers.
        if ((item as Avalonia.Controls.ISelectable ?? item.Parent as Avalonia.Controls.ISelectable ??
             item.FindLogicalAncestorOfType<Avalonia.Controls.ISelectable>())?.IsSelected is true)
        {
            e.Handled = true;
        }

        // Only start drag when mouse is pressed on item.
        _dragStartPoint = e.GetPosition(null);
        _triggerEvent = e;
        _lock = true;
        _captured = true;
    }

    private void AssociatedObject_PointerReleased(object sender, PointerReleasedEventArgs e)
    {
        if (IsEnabled == false)
        {
            return;
        }

        if (!_captured)
        {
            return;
        }

        // Only a left-button release with a pending press clears it, but _captured is dropped for
        // any release seen while captured.
        if (e.InitialPressMouseButton == MouseButton.Left && _triggerEvent != null)
        {
            Released();
        }

        _captured = false;
    }

    [ExcludeFromCodeCoverage]
    private async Task AssociatedObject_PointerMoved(object sender, PointerEventArgs e)
    {
        if (IsEnabled == false)
        {
            return;
        }

        var pointerProperties = e.GetCurrentPoint(AssociatedObject).Properties;
        if (_captured && pointerProperties.IsLeftButtonPressed)
        {
            if (_triggerEvent is null)
            {
                return;
            }

            var point = e.GetPosition(null);
            var diff = _dragStartPoint - point;
            // Distances are per axis: a press at (100,100) with the pointer now at (104,100) gives
            // |diff.X| = 4, which starts a drag only if it exceeds HorizontalDragThreshold.
            if (Math.Abs(diff.X) > HorizontalDragThreshold || Math.Abs(diff.Y) > VerticalDragThreshold)
            {
                // _lock is cleared before the await, so move events arriving while the drag runs
                // return here instead of starting a second drag.
                if (_lock)
                {
                    _lock = false;
                }
                else
                {
                    return;
                }

                // An explicit Context wins; otherwise the attached control's DataContext is
                // dragged.
                var context = Context ?? AssociatedObject?.DataContext;

                Handler?.BeforeDragDrop(sender, _triggerEvent, context);

                await DoDragDrop(_triggerEvent, context);

                Handler?.AfterDragDrop(sender, _triggerEvent, context);

                // With the trigger cleared, further moves return early until the next press.
                _triggerEvent = null;
            }
        }
    }

    private void AssociatedObject_CaptureLost(object sender, PointerCaptureLostEventArgs e)
    {
        Released();
        _captured = false;
    }
}
