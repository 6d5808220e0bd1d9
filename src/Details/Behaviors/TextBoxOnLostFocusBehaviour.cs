/*
 * Adds editing behaviour to a text box. When a text input client is requested, the existing text
 * is selected. On Enter, focus moves to the one button in the window marked with the
 * nextFocusAfterEdit class. Both handlers are wired on attach and removed on detach.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Input.TextInput;
using Avalonia.VisualTree;
using Avalonia.Xaml.Interactivity;

namespace BrariTix.Infrastructure.Details.Behaviors
{
    internal class TextBoxOnLostFocusBehaviour : Behavior<TextBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject is null) return;
            AssociatedObject.TextInputMethodClientRequested += OnTextInputMethodClientRequested;
            AssociatedObject.KeyDown += OnKeyDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (AssociatedObject is null) return;
            AssociatedObject.TextInputMethodClientRequested -= OnTextInputMethodClientRequested;
            AssociatedObject.KeyDown -= OnKeyDown;
        }

        private void OnTextInputMethodClientRequested(object? sender, TextInputMethodClientRequestedEventArgs e)
        {
            // Null text leaves the event unhandled and selects nothing.
            if (AssociatedObject?.Text is null) return;
            AssociatedObject.SelectAll();
            e.Handled = true;
        }

        private void OnKeyDown(object? sender, KeyEventArgs e)
        {
            // Other keys pass through untouched. On Enter, SingleOrDefault throws if two marked
            // buttons exist. The ?? throws InvalidOperationException if none exists or there is no
            // Window ancestor. In those cases e.Handled stays false.
            if (e.Key != Key.Enter) return;
            
            (FindControls<Button>(AssociatedObject!.FindAncestorOfType<Window>())
                .SingleOrDefault(button => button.Classes.Contains("nextFocusAfterEdit"))
                ?? throw new InvalidOperationException())
                .Focus();
            e.Handled = true;
        }
        
        /// <summary>
        /// Walks depth first, yielding the parent itself before its descendants; a null parent
        /// yields nothing. Each level nests another iterator, so work grows with tree depth.
        /// </summary>
        private static IEnumerable<T> FindControls<T>(Visual? parent) where T : class
        {
            if (parent is null) yield break;
            if (parent is T control) yield return control;

            foreach (var child in parent.GetVisualChildren()) 
                foreach (var innerChild in FindControls<T>(child))
                    yield return innerChild;
        }
    }
}
