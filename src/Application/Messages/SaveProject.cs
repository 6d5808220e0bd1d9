/*
 * Asks the back end to save the project.
 */
namespace Application.Messages;

public sealed class SaveProject
{
}
