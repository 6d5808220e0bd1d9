/*
 * Lets the user drag the surrounding window by pressing the left button on any element that
 * carries the "Moveable" style class or sits inside one. A press on the associated control records
 * the start point and finds the ancestor window. It then subscribes to that window's move and
 * release events and captures the pointer there. Each move shifts the window by the pointer
 * offset, and release ends the drag and unsubscribes. The window reference and the drag flag are
 * shared by these handlers and are reset on release.
 */
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.VisualTree;
using Avalonia.Xaml.Interactivity;
using AvaloniaEdit.Utils;

namespace BrariTix.Infrastructure.Details.Behaviors;

/// <summary>
/// Makes an <see cref="Window"/> moveable using there pointer.
/// </summary>
internal class MoveWindowBehavior : Behavior<Control>
{
    private const string MoveableControlClassName = "Moveable";
    /// <summary>
    /// Pointer position relative to the window at the press, used as the origin for each move
    /// offset.
    /// </summary>
    private Point _previous;
    private bool _isDragging;
    private Window? _parent;

    /// <inheritdoc />
    protected override void OnAttachedToVisualTree()
    {
        base.OnAttachedToVisualTree();
        if (AssociatedObject is not null)
        {
            AssociatedObject.PointerPressed += WindowOnPointerPressed;
        }
    }


    /// <summary>
    /// Handels the end of a drag movement (releasing the mouse key).
    /// </summary>
    private void WindowOnPointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        if (_isDragging)
        {
            AssociatedObject?.ReleasePointerCapture(e.Pointer);
            _isDragging = false;
        }

        if (_parent is not null)
        {
            _parent.PointerMoved -= WindowOnPointerMoved;
            _parent.PointerReleased -= WindowOnPointerReleased;
            _parent = null;
        }
    }

    private void WindowOnPointerMoved(object? sender, PointerEventArgs e)
    {
        if (!_isDragging || _parent is null)
        {
            return;
        }

        // A maximized window is first restored and placed so the cursor keeps the same fraction of
        // the window width. For example, a cursor at X 600 on a 1200-wide window gives 0.5, so the
        // cursor stays halfway across the restored window.
        if (_parent.WindowState is WindowState.Maximized)
        {
            var currentX = e.GetPosition(null).X;
            var relativeToWindowXOfCursor = currentX / _parent.Width;
            _parent.WindowState = WindowState.Normal;
            _parent.Position = new(
                (int)(e.GetPosition(null).X - (_parent.Width * relativeToWindowXOfCursor)),
                (int)(e.GetPosition(null).Y));
            _previous = new Point(_parent.Width * relativeToWindowXOfCursor, e.GetPosition(null).Y);
            return;
        }

        // The position is relative to the window, which moves along with the pointer. So the
        // offset from the press point stays the shift still to apply, and _previous is not updated
        // here.
        var offset = e.GetPosition(null) - _previous;
        var point = new PixelPoint(_parent.Position.X + (int)offset.X, _parent.Position.Y + (int)offset.Y);
        _parent.Position = point;
    }

    private void WindowOnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        if (!IsMoveableControl(e.Source as Control))
        {
            return;
        }

        var pointerPoint = e.GetCurrentPoint(sender as Control);
        // Only a single left-button press starts a drag; double clicks and other buttons are
        // ignored.
        if (!pointerPoint.Properties.IsLeftButtonPressed || e.ClickCount > 1)
        {
            return;
        }

        var parent = AssociatedObject?.FindAncestorOfType<Window>();

        if (parent is null)
        {
            return;
        }

        _parent = parent;
        _previous = e.GetPosition(null);
        _isDragging = true;
        _parent.PointerMoved += WindowOnPointerMoved;
        _parent.PointerReleased += WindowOnPointerReleased;
        // Capturing on the window keeps move and release events going to it after the pointer
        // leaves the marked area. Marking the press as handled stops it from reaching further
        // handlers.
        parent.CapturePointer(e.Pointer);
        e.Handled = true;
    }

    private static bool IsMoveableControl(Control? control)
    {
        return control?.GetSelfAndVisualAncestors().Any(item =>
            item.Classes.Any(cl => string.Equals(cl, MoveableControlClassName, StringComparison.Ordinal))) ?? false;
    }

    /// <inheritdoc />
    protected override void OnDetachedFromVisualTree()
    {
        if (AssociatedObject is not null)
        {
            AssociatedObject.PointerPressed -= WindowOnPointerPressed;
        }

        base.OnDetachedFromVisualTree();
    }
}
