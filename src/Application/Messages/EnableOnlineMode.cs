/*
 * Tells the main window and the project tree that online mode is on.
 */
namespace Application.Messages;

public sealed class EnableOnlineMode
{
}
