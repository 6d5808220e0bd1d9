/*
 * Function entry in the project tree; like the function block entry, it only forwards its
 * arguments to PouComponentViewModel and adds nothing else.
 */
using System;
using UniformResourceName;

namespace BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree
{
    public class FunctionViewModel : PouComponentViewModel
    {
        internal FunctionViewModel(
            Guid componentUId,
            string name,
            string displayName,
            Urn pluginUrn,
            string instanceName)
            : base(componentUId, name, displayName, pluginUrn, instanceName)
        {
        }
    }
}
