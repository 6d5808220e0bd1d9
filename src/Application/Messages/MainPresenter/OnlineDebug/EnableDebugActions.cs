/*
 * The debugger stopped: the step and continue buttons become available.
 */
namespace Application.Messages.MainPresenter.OnlineDebug;

public sealed class EnableDebugActions
{
}
