/*
 * Declares an empty class whose constructor does nothing at all.
 */
using AgentModel.Contract;
using EditorModule.MessageSystem;

namespace BrariTix.Infrastructure.Adapters;

public class Tool6
{
    public Tool6()
    {

    }
}
