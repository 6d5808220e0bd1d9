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
    private Point _previous;
    private bool _isDragging;
    private Window? _parent;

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
            AssociatedObject.ReleasePointerCapture(e.Pointer);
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
        if (_isDragging == false || _parent is null)
        {
            return;
        }

        if (_parent.WindowState == WindowState.Maximized)
        {
            var position = e.GetPosition(null);
            var relativeToWindowXOfCursor = position.X / _parent.Width;
            _parent.WindowState = WindowState.Normal;
            _parent.Position = new PixelPoint((int)(position.X - _parent.Width * relativeToWindowXOfCursor), (int)position.Y);
            _previous = new Point(_parent.Width * relativeToWindowXOfCursor, position.Y);
            return;
        }
        var diff = e.GetPosition(null) - _previous;
        var point = new PixelPoint(_parent.Position.X + (int)diff.X, _parent.Position.Y + (int)diff.Y);
        _parent.Position = point;
    }

    private void WindowOnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        if (!IsMoveableControl(e.Source as Control))
        {
            return;
        }

        var point = e.GetCurrentPoint(sender as Control);
        if (!point.Properties.IsLeftButtonPressed || e.ClickCount > 1)
        {
            return;
        }

        var window = AssociatedObject?.FindAncestorOfType<Window>();
        if (window is null)
        {
            return;
        }

        _parent = window;
        _previous = e.GetPosition(null);
        _isDragging = true;
        _parent.PointerMoved += WindowOnPointerMoved;
        _parent.PointerReleased += WindowOnPointerReleased;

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
