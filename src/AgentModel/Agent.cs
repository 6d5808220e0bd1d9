/*
 * Starts agents. Start gives a mailbox that runs its handler for one message at a time, in the
 * order sent, on the given TaskScheduler (null means the default scheduler); a handler's exception
 * goes to the error handler and the agent keeps running. When a log handler is given, each handled
 * message is traced to it unless traceMessages is false. StartSync gives the same mailbox behind
 * Post, for synchronous callers. NameFromType names an agent after a type.
 */
using AgentModel.Contract;

namespace AgentModel;

public static class Agent
{
    public static IAgent Start(string? name,
                               Func<object, Task> handler,
                               Func<Exception, Task>? errorHandler = null,
                               Func<LogMessage, Task>? logHandler = null,
                               TaskScheduler? scheduler = null,
                               bool traceMessages = true) =>
        new Mailbox<object>(name, handler, errorHandler, logHandler, scheduler, traceMessages);

    public static IAgent<TMessage> Start<TMessage>(string? name,
                                                   Func<TMessage, Task> handler,
                                                   Func<Exception, Task>? errorHandler = null,
                                                   Func<LogMessage, Task>? logHandler = null,
                                                   TaskScheduler? taskScheduler = null) =>
        new Mailbox<TMessage>(name, handler, errorHandler, logHandler, taskScheduler, true);

    public static ISyncAgent StartSync(string? name,
                                       Func<object, Task> handler,
                                       Func<Exception, Task>? errorHandler = null,
                                       Func<LogMessage, Task>? logHandler = null) =>
        new Mailbox<object>(name, handler, errorHandler, logHandler, null, true);

    public static ISyncAgent<TMessage> StartSync<TMessage>(string? name,
                                                           Func<TMessage, Task> handler,
                                                           Func<Exception, Task>? errorHandler = null,
                                                           Func<LogMessage, Task>? logHandler = null) =>
        new Mailbox<TMessage>(name, handler, errorHandler, logHandler, null, true);

    public static string NameFromType<T>() => typeof(T).Name;

    public static string NameFromType(object instance) => instance.GetType().Name;
}
