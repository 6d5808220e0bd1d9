/*
 * The kinds of program organisation units.
 */
namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

public enum PouType
{
    Program,
    Function,
    FunctionBlock
}
