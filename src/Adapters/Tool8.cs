/*
 * Declares an empty class with only an empty parameterless constructor.
 */
using AgentModel.Contract;
using BrariTix.Infrastructure.Adapters;
using EditorModule.MessageSystem;

namespace BrariTix.Infrastructure.Adapters;

public class Tool8
{
    public Tool8()
    {
    }
}
