/*
 * Creates the scenario that removes every breakpoint.
 */
namespace Application.RemoveBreakpointsSaga;

public interface IRemoveAllBreakpointsServiceFactory
{
    IOrchestrator Create();
}
