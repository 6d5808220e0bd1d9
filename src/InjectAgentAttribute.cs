/*
 * A Ninject constraint that limits injection to the bindings tagged for one agent kind.
 */
using Ninject;
using Ninject.Activation;
using Ninject.Planning.Bindings;

namespace BrariTix.Infrastructure;

public class InjectAgentAttribute : ConstraintAttribute
{
    private InjectingAgentType _agentType;

    public InjectAgentAttribute(InjectingAgentType agentType)
    {
        _agentType = agentType;
    }

    public override bool Matches(IBindingMetadata metadata)
    {
        // A binding matches only when its metadata holds this attribute's full type name as a key
        // with an equal InjectingAgentType; bindings without the key never match.
        return metadata.Has(this.GetType().FullName!) && metadata.Get<InjectingAgentType>(this.GetType().FullName!) == _agentType;
    }
}
