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
    private Point _pressPosition;
    private bool _isDragging;
    private Window? _window;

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

        if (_window is not null)
        {
            _window.PointerMoved -= WindowOnPointerMoved;
            _window.PointerReleased -= WindowOnPointerReleased;
            _window = null;
        }
    }

    private void WindowOnPointerMoved(object? sender, PointerEventArgs e)
    {
        if (!_isDragging || _window is null)
        {
            return;
        }

        // A maximized window is first restored and placed so the cursor keeps the same fraction of
        // the window width. For example, a cursor at X 600 on a 1200-wide window gives 0.5, so the
        // cursor stays halfway across the restored window.
        if (_window.WindowState is WindowState.Maximized)
        {
            var relativeToWindowXOfCursor = e.GetPosition(null).X / _window.Width;
            _window.WindowState = WindowState.Normal;
            _window.Position = new(
                (int)(e.GetPosition(null).X - (_window.Width * relativeToWindowXOfCursor)),
                (int)(e.GetPosition(null).Y));
            _pressPosition = new Point(_window.Width * relativeToWindowXOfCursor, e.GetPosition(null).Y);
            return;
        }

        // The position is relative to the window, which moves along with the pointer. So the
        // offset from the press point stays the shift still to apply, and _pressPosition is not
        // updated here.
        var offset = e.GetPosition(null) - _pressPosition;
        _window.Position = new PixelPoint(_window.Position.X + (int)offset.X, _window.Position.Y + (int)offset.Y);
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

        var window = AssociatedObject?.FindAncestorOfType<Window>();

        if (window is null)
        {
            return;
        }

        _window = window;
        _pressPosition = e.GetPosition(null);
        _isDragging = true;
        _window.PointerMoved += WindowOnPointerMoved;
        _window.PointerReleased += WindowOnPointerReleased;
        // Capturing on the window keeps move and release events going to it after the pointer
        // leaves the marked area. Marking the press as handled stops it from reaching further
        // handlers.
        window.CapturePointer(e.Pointer);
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
