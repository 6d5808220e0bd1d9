/*
 * A tree view whose item containers are all EditableTreeViewItem instances, styled as a standard
 * TreeView so its existing themes apply.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;

namespace BrariTix.Infrastructure.Details.Views.Controls;

public sealed class ProjectTree : TreeView
{
    protected override Control CreateContainerForItemOverride(object item, int index, object recycleKey) =>
        new EditableTreeViewItem();

    protected override Type StyleKeyOverride => typeof(TreeView);
}
