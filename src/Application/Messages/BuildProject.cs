/*
 * Asks the back end to build the project.
 */
namespace Application.Messages;

public sealed class BuildProject
{
}
