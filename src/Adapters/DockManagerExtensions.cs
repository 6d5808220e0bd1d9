/*
 * Flattens a dock hierarchy. VisibleDockables is walked depth first, each nested dock is descended
 * into, and only non-dock dockables are yielded, lazily.
 */
using Dock.Model.Controls;
using Dock.Model.Core;
using System.Collections.Generic;
using System.Linq;

namespace BrariTix.Infrastructure.Adapters
{
    public static class DockManagerExtensions
    {
        public static IEnumerable<IDockable> GetAllVisibleDockables(this IDock dock)
        {
            // A null visible list yields nothing, at the top level or inside any nested dock.
            if (dock.VisibleDockables is null) yield break;
            
            foreach (var nested in dock.VisibleDockables.SelectMany(item =>
                item is IDock nestedDock
                    ? GetAllVisibleDockables(nestedDock)
                    : new[] { item }))
            {
                yield return nested;
            }
        }
    }
}
