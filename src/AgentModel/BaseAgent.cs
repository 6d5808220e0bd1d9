/*
 * Base classes for agents that register one handler per message type. The agent is named after
 * the derived class and is started in the base constructor, so handlers registered afterwards in
 * the derived constructor are still reached. BaseAgent takes any message; BaseAgent<TMessage>
 * takes TMessage and exposes its mailbox as Self.
 */
using AgentModel.Contract;

namespace AgentModel;

public abstract class BaseAgent : IAgent
{
    private readonly MessageRegistrator _registrator;
    private readonly IAgent _self;

    protected BaseAgent(IAgent<Exception> errorHandler,
                        IAgent<LogMessage>? logAgent = null,
                        TaskScheduler? scheduler = null)
    {
        Name = Agent.NameFromType(this);
        _registrator = new MessageRegistrator(Name);
        Func<LogMessage, Task>? log = logAgent is null ? null : logAgent.Send;
        _self = Agent.Start(Name, _registrator.Handle, errorHandler.Send, log, scheduler);
    }

    public string Name { get; }

    public Task Send(object message) => _self.Send(message);

    public StopWaiting Stop() => _self.Stop();

    protected void RegisterHandler<TMessage>(Func<TMessage, Task> handler) =>
        _registrator.RegisterHandler(handler);
}

public abstract class BaseAgent<TMessage> : IAgent<TMessage>
{
    private readonly MessageRegistrator _registrator;

    protected BaseAgent(IAgent<Exception> errorHandler,
                        IAgent<LogMessage>? logAgent = null,
                        TaskScheduler? scheduler = null)
    {
        Name = Agent.NameFromType(this);
        _registrator = new MessageRegistrator(Name);
        Func<LogMessage, Task>? log = logAgent is null ? null : logAgent.Send;
        Self = Agent.Start<TMessage>(Name, message => _registrator.Handle(message!), errorHandler.Send, log, scheduler);
    }

    public string Name { get; }

    protected IAgent<TMessage> Self { get; }

    public Task Send(TMessage message) => Self.Send(message);

    public StopWaiting Stop() => Self.Stop();

    protected void RegisterHandler<THandled>(Func<THandled, Task> handler) =>
        _registrator.RegisterHandler(handler);
}
