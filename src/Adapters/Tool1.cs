/*
 * Declares an empty class with only a parameterless constructor and no members.
 */
using AgentModel.Contract;
using EditorModule.MessageSystem;

namespace BrariTix.Infrastructure.Adapters;

public class Tool1
{
    public Tool1()
    {
    }
}
