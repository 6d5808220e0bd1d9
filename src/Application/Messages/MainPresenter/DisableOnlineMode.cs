/*
 * Turns online mode off in the main window at once.
 */
namespace Application.Messages.MainPresenter;

public sealed class DisableOnlineMode
{
}
