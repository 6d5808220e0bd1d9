/*
 * Handles drag-and-drop reordering in the project tree. Validate runs on each drag-over and
 * Execute on drop, and both take one path: read the dragged item from the in-process data, find
 * the tree row under the pointer, highlight it, and move a floating label that follows the
 * pointer. On a drop with the Move effect, the presenter is told to put the item into a hovered
 * node or next to a hovered leaf, and the highlight and label are removed. Cancel and any invalid
 * target also clear them. The last highlighted row and the label are kept between calls so each
 * update can undo the previous one.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.VisualTree;
using Avalonia.Xaml.Interactions.DragAndDrop;
using BrariTix.Infrastructure.Adapters.Presenters;
using BrariTix.Infrastructure.Adapters.ViewModels;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

namespace BrariTix.Infrastructure.Details.Behaviors;

internal class NodesTreeViewDropHandler : DropHandlerBase
{
    private const string RowDraggingOnNodeStyleClass = "OnDragOnNode";
    private const string RowDraggingUpStyleClass = "OnDragOnLeafTop";
    private const string RowDraggingDownStyleClass = "OnDragOnLeafBottom";
    /// <summary>
    /// Margin in pixels inside each edge of a row; pointer positions within it count as outside the
    /// row.
    /// </summary>
    private const double BorderThickness = 2.0;

    /// <summary>
    /// Row that currently carries a highlight class; also used to skip restyling the same row.
    /// </summary>
    private TreeViewItem? _lastHoveredItem;
    /// <summary>
    /// Floating label shown in the overlay canvas during a drag; null while none is shown.
    /// </summary>
    private Control? _ghostItem;

    public override bool Validate(object? sender, DragEventArgs e, object? sourceContext, object? targetContext,
        object? state)
    {
        return TryDrag(sender, e, targetContext);
    }

    public override bool Execute(object? sender, DragEventArgs e, object? sourceContext, object? targetContext,
        object? state)
    {
        // Passing execute as true makes the shared path perform the move instead of only
        // checking it. A refused drop ends the drag too, so its highlight and label go.
        var executed = TryDrag(sender, e, targetContext, true);
        if (!executed)
            Cancel(sender, e);
        return executed;
    }

    public override void Cancel(object? sender, RoutedEventArgs e)
    {
        base.Cancel(sender, e);
        ClearDraggingStylesFromLastHoveredTreeViewItem();
        RemoveGhostItem();
    }

    private bool TryDrag(object? sender, DragEventArgs e, object? targetContext, bool execute = false)
    {
        return sender is TreeView treeView && e.Source is Control &&
               ValidateDrag(e, targetContext, treeView, execute);
    }

    private bool ValidateDrag(DragEventArgs e, object? targetContext, TreeView treeView, bool execute)
    {
        // The dragged object is read from the in-process format used by the context drop
        // behaviors.
        var draggedData = e.DataTransfer.TryGetValue(
            DataFormat.CreateInProcessFormat<object>(ContextDropBehaviorBase.ContextDataTransferFormat.Identifier));

        var hoveredControl = treeView.GetVisualAt(e.GetPosition(treeView)) as Control;

        // The drag is rejected unless the target context is the project tree presenter, the
        // dragged object is draggable, and the visual under the pointer has a droppable node or
        // leaf as its data context.
        if (targetContext is not ProjectTreePresenter presenter ||
            draggedData is not IProjectTreeDraggableItem draggedItem ||
            (hoveredControl?.DataContext is not (IProjectTreeDroppableNode or IProjectTreeDroppableLeaf)))
        {
            RemoveGhostItem();
            ClearDraggingStylesFromLastHoveredTreeViewItem();
            return false;
        }

        var hoveredTreeViewItem = hoveredControl!.FindAncestorOfType<TreeViewItem>();

        if (hoveredTreeViewItem is null)
        {
            RemoveGhostItem();
            ClearDraggingStylesFromLastHoveredTreeViewItem();
            return false;
        }

        var positionInTreeViewItem = e.GetPosition(hoveredTreeViewItem);

        var bounds = hoveredTreeViewItem.Bounds;
        // Will prevent boundary flickering
        var isWithinBounds = positionInTreeViewItem.X > BorderThickness &&
                             positionInTreeViewItem.X < bounds.Width - BorderThickness &&
                             positionInTreeViewItem.Y > BorderThickness &&
                             positionInTreeViewItem.Y < bounds.Height - BorderThickness;

        // Positions inside the margin reject this event; a drag-over keeps the current highlight
        // and label, a drop clears them in Execute.
        if (!isWithinBounds)
        {
            return false;
        }

        ApplyDraggingStyleClassForTreeViewItem(hoveredTreeViewItem, e, hoveredTreeViewItem.DataContext);

        // The label is drawn on the first Canvas inside the tree view's nearest Grid ancestor; a
        // missing grid or canvas throws.
        var overlayCanvas = treeView.FindAncestorOfType<Grid>()
                            ?.FindDescendantOfType<Canvas>() ??
                            throw new InvalidOperationException();

        CreateOrUpdateGhostItem(e, overlayCanvas, draggedItem);

        // Recorded after styling, so that on the next event ApplyDraggingStyleClassForTreeViewItem
        // can tell whether the pointer is on a new row.
        _lastHoveredItem = hoveredTreeViewItem;
        return HandleDragDropEffects(e, execute, presenter, draggedItem, hoveredTreeViewItem);
    }

    private bool HandleDragDropEffects(DragEventArgs e, bool execute, ProjectTreePresenter presenter,
        IProjectTreeDraggableItem draggedItem, TreeViewItem hoveredTreeViewItem)
    {
        // Only the Move effect accepts the drag, and the presenter is called only on drop, when
        // execute is set.
        switch (e.DragEffects)
        {
            case DragDropEffects.Move:
                if (execute)
                {
                    HandleHoveredTreeViewItemMoved(hoveredTreeViewItem, draggedItem, presenter);
                    ClearDraggingStylesFromLastHoveredTreeViewItem();
                    RemoveGhostItem();
                }

                return true;

            case DragDropEffects.None:
            case DragDropEffects.Link:
            default:
                return false;
        }
    }

    private static void HandleHoveredTreeViewItemMoved(TreeViewItem hoveredTreeViewItem,
        IProjectTreeDraggableItem draggedItem, ProjectTreePresenter presenter)
    {
        if (hoveredTreeViewItem is not null)
        {
            switch (hoveredTreeViewItem.DataContext)
            {
                // A node receives the item as a child. For a leaf, the item goes into the leaf's
                // parent at an index taken from the highlight class.
                case IProjectTreeDroppableNode:
                    presenter.OnProjectTreeItemDropped(draggedItem as ViewModelBase,
                        hoveredTreeViewItem.DataContext as ViewModelBase);
                    break;
                case IProjectTreeDroppableLeaf:
                    presenter.OnProjectTreeItemDroppedOnPosition(draggedItem as ViewModelBase,
                        hoveredTreeViewItem.Parent?.DataContext as ViewModelBase, GetInsertionIndex(hoveredTreeViewItem));
                    break;
            }
        }
    }

    private void ApplyDraggingStyleClassForTreeViewItem(TreeViewItem hoveredItem, DragEventArgs e, object? dataContext)
    {
        // A node's class is chosen only when the pointer enters a new row. A leaf's upper or lower
        // choice follows the pointer on every event, and GetInsertionIndex later reads it.
        if (_lastHoveredItem == hoveredItem && dataContext is not IProjectTreeDroppableLeaf)
        {
            return;
        }

        ClearDraggingStylesFromLastHoveredTreeViewItem();

        switch (dataContext)
        {
            case IProjectTreeDroppableNode:
                hoveredItem.Classes.Add(RowDraggingOnNodeStyleClass);
                return;
            case IProjectTreeDroppableLeaf:
                {
                    var position = e.GetPosition(hoveredItem);
                    var middle = hoveredItem.Bounds.Height / 2;
                    // Leaf rows are split at half their height. For example, a 30-pixel row has
                    // its middle at 15, so Y 10 marks insertion before the leaf and Y 20 marks
                    // insertion after it.
                    var applyClass = position.Y < middle ? RowDraggingUpStyleClass : RowDraggingDownStyleClass;
                    hoveredItem.Classes.Add(applyClass);
                    break;
                }
        }
    }

    private void ClearDraggingStylesFromLastHoveredTreeViewItem()
    {
        if (_lastHoveredItem is null)
        {
            return;
        }

        _lastHoveredItem?.Classes
            .Remove(RowDraggingDownStyleClass);
        _lastHoveredItem?.Classes
            .Remove(RowDraggingOnNodeStyleClass);
        _lastHoveredItem?.Classes
            .Remove(RowDraggingUpStyleClass);

        _lastHoveredItem = null;
    }

    private void CreateOrUpdateGhostItem(DragEventArgs e, Panel overlayPanel, IProjectTreeDraggableItem item)
    {
        if (_ghostItem is null)
        {
            _ghostItem = CreateGhostItem(item);
            overlayPanel.Children.Add(_ghostItem);
            // Apply the transform only once when the ghost item is created
            _ghostItem.RenderTransform = new TranslateTransform();
        }

        var pos = e.GetPosition(overlayPanel);
        var transform = (TranslateTransform)_ghostItem.RenderTransform!;
        // The label is placed 15 pixels right of and below the pointer, in canvas coordinates.
        transform.X = pos.X + 15;
        transform.Y = pos.Y + 15;
    }

    private static Control CreateGhostItem(IProjectTreeDraggableItem item)
    {
        return new Border
        {
            Background = Brushes.Transparent,
            Width = 150,
            Height = 25,
            Child = new StackPanel
            {
                Children =
                {
                    new TextBlock
                    {
                        Text = item.GhostItemName,
                        TextTrimming = TextTrimming.CharacterEllipsis
                    }
                }
            }
        };
    }

    private void RemoveGhostItem()
    {
        if (_ghostItem is null)
        {
            return;
        }

        (_ghostItem.Parent as Panel)?.Children.Remove(_ghostItem);
        // Clearing the field lets the next drag-over create a new label.
        _ghostItem = null;
    }

    private static int GetInsertionIndex(TreeViewItem hoveredItem)
    {
        var parent = hoveredItem.Parent as ItemsControl;
        if (parent is null)
        {
            throw new InvalidOperationException();
        }

        // This is the index of the leaf's item among its parent's items. An upper-half highlight
        // inserts at that index and a lower-half highlight at the next one, so a leaf at index 2
        // gives 2 or 3. A row with neither class throws.
        var index = parent.Items.IndexOf(hoveredItem.DataContext);

        if (hoveredItem.Classes.Contains(RowDraggingUpStyleClass))
        {
            return index;
        }

        if (hoveredItem.Classes.Contains(RowDraggingDownStyleClass))
        {
            return index > parent.Items.Count - 1 ? index : index + 1;
        }

        throw new InvalidOperationException();
    }
}
