/*
 * Tells the project tree that online mode is off.
 */
namespace Application.Messages.ProjectTree;

public sealed class DisableOnlineMode
{
}
