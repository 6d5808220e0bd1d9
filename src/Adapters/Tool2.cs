/*
 * Declares an empty class that has no state and no behaviour.
 */
using AgentModel.Contract;

namespace BrariTix.Infrastructure.Adapters;

public class Tool2
{
    public Tool2()
    {
    }
}
