/*
 * Lets the user drag the enclosing window by pressing the left button on the attached control,
 * where the press source or one of its visual ancestors carries the "Moveable" class. The press
 * captures the pointer on the window and subscribes to the window's move and release events. Each
 * move shifts the window by the pointer's offset from the press point. Release unsubscribes those
 * handlers and forgets the window. A maximized window is first restored and repositioned under the
 * cursor.
 */
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.VisualTree;
using AvaloniaEdit.Utils;
using Avalonia.Xaml.Interactivity;

namespace BrariTix.Infrastructure.Adapters.Behaviors;

internal class MoveWindowBehavior : Behavior<Control>
{
    private const string MoveableControlClassName = "Moveable";
    private Point _pressPosition;
    private bool _isDragging;
    private Window? _window;

    protected override void OnAttachedToVisualTree()
    {
        base.OnAttachedToVisualTree();
        if (AssociatedObject is not null)
        {
            AssociatedObject.PointerPressed += WindowOnPointerPressed;
        }
    }

    private void WindowOnPointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        if (_isDragging)
        {
            // Capture is released through the attached control.
            AssociatedObject.ReleasePointerCapture(e.Pointer);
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
        if (_isDragging == false || _window is null)
        {
            return;
        }

        if (_window.WindowState == WindowState.Maximized)
        {
            var position = e.GetPosition(null);
            // The cursor's fraction across the maximized width is kept: X 960 in a 1920-wide
            // window gives 0.5, and the restored window is placed, using the Width read after the
            // state change, so the cursor sits at the same fraction. The press point is reset to
            // match, and later moves offset from it.
            var relativeToWindowXOfCursor = position.X / _window.Width;
            _window.WindowState = WindowState.Normal;
            _window.Position = new PixelPoint((int)(position.X - _window.Width * relativeToWindowXOfCursor), (int)position.Y);
            _pressPosition = new Point(_window.Width * relativeToWindowXOfCursor, position.Y);
            return;
        }
        // Coordinates are relative to the window, so a press at (50,10) with the cursor now at
        // (58,7) moves the window by (8,-3).
        var diff = e.GetPosition(null) - _pressPosition;
        var point = new PixelPoint(_window.Position.X + (int)diff.X, _window.Position.Y + (int)diff.Y);
        _window.Position = point;
    }

    private void WindowOnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        if (!IsMoveableControl(e.Source as Control))
        {
            return;
        }

        var point = e.GetCurrentPoint(sender as Control);
        // Double clicks (ClickCount above 1) never start a move.
        if (!point.Properties.IsLeftButtonPressed || e.ClickCount > 1)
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

        window.CapturePointer(e.Pointer);

        e.Handled = true;
    }

    protected override void OnDetachedFromVisualTree()
    {
        if (AssociatedObject != null)
        {
            AssociatedObject.PointerPressed -= WindowOnPointerPressed;
        }
        base.OnDetachedFromVisualTree();
    }

    private static bool IsMoveableControl(Control? control)
    {
        return control is not null
               && control.GetSelfAndVisualAncestors().Any(item => item.Classes.Any(cl => string.Equals(cl, MoveableControlClassName, System.StringComparison.Ordinal)));
    }
}
