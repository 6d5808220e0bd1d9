/*
 * Declares an empty class with no fields, properties or logic.
 */
using AgentModel.Contract;
using EditorModule.MessageSystem;

namespace BrariTix.Infrastructure.Adapters;

public class Tool5
{
    public Tool5()
    {
    }
}
