/*
 * Function block entry in the project tree; the internal constructor forwards all arguments
 * unchanged to PouComponentViewModel, which supplies every behaviour.
 */
using System;
using UniformResourceName;

namespace BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree
{
    public class FunctionBlockViewModel : PouComponentViewModel
    {
        internal FunctionBlockViewModel(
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
