/*
 * Base class for agents that are also asked. Sent messages and questions share one queue, so an
 * answer reflects every message sent before the question. An ask handler's result (or exception)
 * completes the asker's task; a question with no ask handler fails with
 * UnhandledMessageException.
 */
using AgentModel.Contract;

namespace AgentModel;

public abstract class BaseReplyAgent : IReplyAgent
{
    private readonly MessageRegistrator _registrator;
    private readonly MessageRegistrator _askRegistrator;
    private readonly IAgent _self;

    protected BaseReplyAgent(IAgent<Exception> errorHandler, IAgent<LogMessage>? logAgent, TaskScheduler? scheduler)
    {
        Name = Agent.NameFromType(this);
        _registrator = new MessageRegistrator(Name);
        _askRegistrator = new MessageRegistrator(Name);
        _registrator.RegisterHandler<Question>(Answer);
        Func<LogMessage, Task>? log = logAgent is null ? null : logAgent.Send;
        _self = Agent.Start(Name, _registrator.Handle, errorHandler.Send, log, scheduler);
    }

    public string Name { get; }

    public Task Send(object message) => _self.Send(message);

    public StopWaiting Stop() => _self.Stop();

    public async Task<TResult> Ask<TResult>(object message)
    {
        var question = new Question(message);
        await _self.Send(question);
        return (TResult)(await question.Answer.Task)!;
    }

    protected void RegisterHandler<TMessage>(Action<TMessage> handler) => _registrator.RegisterHandler(handler);

    protected void RegisterHandler<TMessage>(Func<TMessage, Task> handler) => _registrator.RegisterHandler(handler);

    protected void RegisterAskHandler<TMessage, TResult>(Func<TMessage, TResult> handler) =>
        _askRegistrator.RegisterHandler<TMessage>(message => Task.FromResult<object?>(handler(message)));

    private async Task Answer(Question question)
    {
        try
        {
            var answer = await (Task<object?>)_askRegistrator.Handle(question.Message);
            question.Answer.TrySetResult(answer);
        }
        catch (Exception exception)
        {
            question.Answer.TrySetException(exception);
        }
    }

    private sealed class Question(object message)
    {
        public object Message { get; } = message;

        public TaskCompletionSource<object?> Answer { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);
    }
}
