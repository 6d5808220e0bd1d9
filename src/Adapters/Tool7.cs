/*
 * Declares an empty class that carries no data and no operations.
 */
using AgentModel.Contract;

namespace BrariTix.Infrastructure.Adapters;

public class Tool7
{
    public Tool7()
    {
    }
}
