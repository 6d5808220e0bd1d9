/*
 * Validates and performs drops of project tree items onto a TreeView. Validate and Execute both
 * run TryDrag, which hit-tests the hovered TreeViewItem, marks it with a style class and moves a
 * ghost label on an overlay Canvas. The drag effect then decides the result. Only Move is
 * accepted. On execute, node targets go to OnProjectTreeItemDropped, and leaf targets go to
 * OnProjectTreeItemDroppedOnPosition with an index chosen by which half of the row the pointer is
 * over. _lastHoveredItem and _ghostItem carry state between drag-over events and are cleared on
 * cancel, on unsupported targets and after a drop.
 */
using System;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.VisualTree;
using Avalonia.Xaml.Interactions.DragAndDrop;
using BrariTix.Infrastructure.Adapters.Presenters;
using BrariTix.Infrastructure.Adapters.ViewModels;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

namespace BrariTix.Infrastructure.Adapters.Behaviors;
internal class NodesTreeViewDropHandler : DropHandlerBase
{
    private const string RowDraggingOnNodeStyleClass = "OnDragOnNode";
    private const string RowDraggingUpStyleClass = "OnDragOnLeafTop";
    private const string RowDraggingDownStyleClass = "OnDragOnLeafBottom";
    private const double BorderThickness = 2.0;
    private TreeViewItem? _lastHoveredItem;
    private Control? _ghostItem;

    public override bool Validate(object? sender, DragEventArgs e, object sourceContext, object targetContext,
        object state)
    {
        return TryDrag(sender, e, sourceContext, targetContext);
    }

    public override bool Execute(object? sender, DragEventArgs e, object sourceContext, object targetContext, object state)
    {
        // A failed drop runs Cancel so the row highlight and ghost label do not linger.
        var executed = TryDrag(sender, e, sourceContext, targetContext, true);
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

    private bool TryDrag(object? sender, DragEventArgs e, object sourceContext, object targetContext, bool execute = false)
    {
        return sender is TreeView treeView
               && e.Source is Control
               && ValidateDrag(e, sourceContext, targetContext, treeView, execute);
    }

    private bool ValidateDrag(DragEventArgs e, object sourceContext, object targetContext, TreeView treeView, bool execute)
    {
        // If nothing is hit, it returns false without clearing styles or the ghost.
        if (treeView.GetVisualAt(e.GetPosition(treeView)) is not Control hoveredControl)
            return false;
        
        // Target must be the presenter, source a draggable item, and the hovered control bound to
        // a droppable node or leaf; anything else clears the highlight and ghost.
        if (targetContext is not ProjectTreePresenter presenter
            || sourceContext is not IProjectTreeDraggableItem draggedItem 
            || hoveredControl.DataContext is not (IProjectTreeDroppableNode or IProjectTreeDroppableLeaf))
        {
            RemoveGhostItem();
            ClearDraggingStylesFromLastHoveredTreeViewItem();
            return false;
        }

        if (hoveredControl.FindAncestorOfType<TreeViewItem>() is not {} hoveredTreeViewItem)
        {
            RemoveGhostItem();
            ClearDraggingStylesFromLastHoveredTreeViewItem();
            return false;
        }
        
        var point = e.GetPosition(hoveredTreeViewItem);
        var bounds = hoveredTreeViewItem.Bounds;
        
        //Prevent hiding a ghost element when you are hovering it.
        if (point.X <= BorderThickness || point.X >= bounds.Width - BorderThickness ||
            point.Y <= BorderThickness || point.Y >= bounds.Height - BorderThickness)
            return false;
        
        ApplyDraggingStyleClassForTreeViewItem(hoveredTreeViewItem, e, hoveredTreeViewItem.DataContext);

        // The ghost is drawn on the first Canvas below the tree's nearest Grid ancestor; a layout
        // without one throws.
        var overlayPanel = treeView.FindAncestorOfType<Grid>()?.FindDescendantOfType<Canvas>() ??
                           throw new InvalidOperationException();

        CreateOrUpdateGhostItem(e, overlayPanel, draggedItem);

        // Recorded after styling so the next event can tell whether the row changed.
        _lastHoveredItem = hoveredTreeViewItem;

        return HandleDragDropEffects(e, execute, presenter, draggedItem, hoveredTreeViewItem);
    }

    private bool HandleDragDropEffects(DragEventArgs e, bool execute, ProjectTreePresenter presenter,
        IProjectTreeDraggableItem draggedItem, TreeViewItem hoveredTreeViewItem)
    {
        // Move is accepted during validation without side effects; None, Link and any other effect
        // refuse the drop.
        switch (e.DragEffects)
        {
            case DragDropEffects.Move:
            {
                if (!execute)
                    return true;

                HandleHoveredTreeViewItemMoved(hoveredTreeViewItem, draggedItem, presenter);

                ClearDraggingStylesFromLastHoveredTreeViewItem();
                RemoveGhostItem();
                return true;
            }
            case DragDropEffects.None:
            case DragDropEffects.Link:
            default:
                return false;
        }
    }

    private static void HandleHoveredTreeViewItemMoved(TreeViewItem hoveredTreeViewItem, IProjectTreeDraggableItem draggedItem, ProjectTreePresenter presenter)
    {
        switch (hoveredTreeViewItem?.DataContext)
        {
            // We don't have access to an object that contains the node so we are using a service and finding a parent of a specific object.
            case IProjectTreeDroppableNode:
                presenter.OnProjectTreeItemDropped(draggedItem as ViewModelBase,
                    hoveredTreeViewItem.DataContext as ViewModelBase);
                break;
            // We have access to an object that contains the leaf, so we use that approach.
            case IProjectTreeDroppableLeaf:
                // For a leaf, the parent item's DataContext is the container and the position
                // comes from the Up or Down class applied during hover.
                presenter.OnProjectTreeItemDroppedOnPosition(draggedItem as ViewModelBase,
                    hoveredTreeViewItem.Parent?.DataContext as ViewModelBase, GetInsertionIndex(hoveredTreeViewItem));
                break;
        }
    }

    private void ApplyDraggingStyleClassForTreeViewItem(TreeViewItem hoveredItem, DragEventArgs e, object viewModel)
    {
        // A node row that is still hovered keeps its class; leaf rows are always restyled because
        // the pointer may have crossed the halfway line.
        if (_lastHoveredItem == hoveredItem && viewModel is not IProjectTreeDroppableLeaf)
            return;

        ClearDraggingStylesFromLastHoveredTreeViewItem();

        switch (viewModel)
        {
            case IProjectTreeDroppableNode:
                hoveredItem.Classes.Add(RowDraggingOnNodeStyleClass);
                break;
            case IProjectTreeDroppableLeaf:
            {
                var mousePosition = e.GetPosition(hoveredItem);
                // On a 24-high row halfway is 12, so Y 5 marks insertion above and Y 15 below.
                var halfway = hoveredItem.Bounds.Height / 2;
                hoveredItem.Classes.Add(mousePosition.Y < halfway ? RowDraggingUpStyleClass : RowDraggingDownStyleClass);
                break;
            }
        }
    }

    private void ClearDraggingStylesFromLastHoveredTreeViewItem()
    {
        if (_lastHoveredItem is null)
            return;

        // All three classes are removed, whichever one was applied.
        _lastHoveredItem?.Classes.Remove(RowDraggingDownStyleClass);
        _lastHoveredItem?.Classes.Remove(RowDraggingOnNodeStyleClass);
        _lastHoveredItem?.Classes.Remove(RowDraggingUpStyleClass);
        _lastHoveredItem = null;
    }
    
    private void CreateOrUpdateGhostItem(DragEventArgs e, Panel overlayPanel, IProjectTreeDraggableItem item)
    {
        if (_ghostItem == null)
        {
            _ghostItem = CreateGhostItem(item);

            overlayPanel.Children.Add(_ghostItem);
            
            // The transform is created once; later calls only shift it.
            _ghostItem.RenderTransform = new TranslateTransform();
        }
        
        var point = e.GetPosition(overlayPanel);
        
        var transform = (TranslateTransform)_ghostItem.RenderTransform;
        // The ghost is offset 15 units right and down from the pointer.
        transform.X = point.X + 15;
        transform.Y = point.Y + 15;
    }
    
    private static Border CreateGhostItem(IProjectTreeDraggableItem item)
    {
        // A fixed 150×25 box whose text is cut with an ellipsis when too long.
        var border = new Border { Background = Brushes.Transparent, Width = 150, Height = 25 };
        var panel = new StackPanel();
        panel.Children.Add(new TextBlock { Text = item.GhostItemName, TextTrimming = TextTrimming.CharacterEllipsis });
        border.Child = panel;

        return border;
    }

    private void RemoveGhostItem()
    {
        if (_ghostItem == null)
            return;
        
        // The ghost is removed through whatever panel currently holds it.
        var overlayPanel = _ghostItem.Parent as Panel;
                
        overlayPanel?.Children.Remove(_ghostItem);
        _ghostItem = null;
    }
    
    private static int GetInsertionIndex(TreeViewItem hoveredItem)
    {
        if (hoveredItem.Parent is not ItemsControl itemsControl)
            throw new InvalidOperationException();
        
        // Index of the row's data in its parent's Items: a row at index 2 gives 2 when marked Up
        // and 3 when marked Down. With neither class, or a parent that is not an ItemsControl, it
        // throws.
        var index = itemsControl.Items.IndexOf(hoveredItem.DataContext);
        
        if (hoveredItem.Classes.Contains(RowDraggingUpStyleClass))
        {
            return index;
        }
        
        if (hoveredItem.Classes.Contains(RowDraggingDownStyleClass))
        {
            return index > itemsControl.Items.Count - 1 ? index : index + 1;
        }

        throw new InvalidOperationException();
    }
}
