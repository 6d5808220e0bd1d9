/*
 * Makes a text box select all its text when an input method client is requested for it, and move
 * focus to a marked button when Enter is pressed. OnAttached subscribes both handlers and
 * OnDetaching removes them. The Enter path searches the enclosing window's visual tree through
 * FindControls to find the button.
 */
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Input.TextInput;
using Avalonia.VisualTree;
using Avalonia.Xaml.Interactivity;

namespace BrariTix.Infrastructure.Adapters.Behaviors
{
    internal class TextBoxSelectNextControlOnLostFocusBehaviour : Behavior<TextBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            if (AssociatedObject is null)
            {
                return;
            }
            AssociatedObject.TextInputMethodClientRequested += OnTextInputMethodClientRequested;
            AssociatedObject.KeyDown += OnKeyDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (AssociatedObject is null)
            {
                return;
            }
            AssociatedObject.TextInputMethodClientRequested -= OnTextInputMethodClientRequested;
            AssociatedObject.KeyDown -= OnKeyDown;
        }

        private void OnTextInputMethodClientRequested(
            object? sender,
            TextInputMethodClientRequestedEventArgs e)
        {
            if (AssociatedObject?.Text is null)
            {
                return;
            }

            // Selecting everything here highlights the whole existing value as editing starts; a
            // null Text skips this and leaves the event unhandled.
            AssociatedObject.SelectAll();

            e.Handled = true;
        }

        private void OnKeyDown(object? sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
            {
                return;
            }

            // Single requires exactly one button with the nextFocusAfterEdit class in the window;
            // finding none or several makes it throw.
            Button button = FindControls<Button>(AssociatedObject.FindAncestorOfType<Window>())
                .Single(button => button.Classes.Contains("nextFocusAfterEdit"));

            button.Focus();

            e.Handled = true;
        }

        /// <summary>
        /// Searches depth-first and lazily, yielding a matching parent before its descendants; a
        /// null parent yields nothing.
        /// </summary>
        private static IEnumerable<T> FindControls<T>(Visual? parent) where T : class
        {
            if (parent is not null)
            {
                if (parent is T control)
                {
                    yield return control;
                }

                foreach (var child in parent.GetVisualChildren())
                {
                    foreach (var grandChild in FindControls<T>(child))
                    {
                        yield return grandChild;
                    }
                }
            }
        }
    }
}
