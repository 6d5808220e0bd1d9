/*
 * Declares an empty class that holds no state and does nothing.
 */
using AgentModel.Contract;
using EditorModule.MessageSystem;

namespace BrariTix.Infrastructure.Adapters;

public class DemoDocument
{
    public DemoDocument()
    {
    }
}
