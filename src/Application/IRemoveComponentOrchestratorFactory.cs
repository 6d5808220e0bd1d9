/*
 * Builds the scenario that removes a component after the user confirms: Create makes the
 * confirmation part, and ConfigureFor* joins it to the removal of one kind of component.
 */
using AgentModel.Contract;
using AgentModel.Messages;

namespace Application;

public interface IRemoveComponentOrchestratorFactory
{
    IRemoveComponentService Create(RemoveComponentContext context, IAgent presenter);
    IOrchestrator ConfigureForTask(Guid componentUId, IRemoveComponentService service);
    IOrchestrator ConfigureForPou(Guid componentUId, IRemoveComponentService service);
    IOrchestrator ConfigureForSlave(Guid componentUId, IRemoveComponentService service);
    IOrchestrator ConfigureForModbus(Guid componentUId, IRemoveComponentService service);
    IOrchestrator ConfigureForTcpServer(Guid componentUId, IRemoveComponentService service);
    IOrchestrator ConfigureForUart(Guid componentUId, IRemoveComponentService service);
    IOrchestrator ConfigureForProgramLink(Guid taskComponentUId, IRemoveComponentService service);
    IOrchestrator ConfigureForConfigurator(IRemoveComponentService service);
}

/// <summary>The confirmation part of a removal.</summary>
public interface IRemoveComponentService
{
    RemoveComponentContext Context { get; }
    IAgent Presenter { get; }
}

/// <summary>ComponentUId names the removed component; a program link is named by LinkName and LinkOrder.</summary>
public sealed record RemoveComponentContext(string ConfirmationKey, string DialogMessage, CompletionHeader Header,
    Guid ComponentUId = default, string? LinkName = null, int LinkOrder = 0);
