/*
 * The Result members for a result that is still on its way: each awaits the task and then does
 * what the Result member of the same name does.
 */
namespace FunctionalProgramming;

public static class TaskResultExtensions
{
    public static async Task MatchError<T>(this Task<Result<T>> task, Func<Exception, Task> onError, Func<T, Task>? onSuccess = null) =>
        await (await task).MatchError(onError, onSuccess);

    /// <summary>Map with explicit type arguments, for example to drop a value for Unit.</summary>
    public static async Task<Result<TResult>> Map<T, TResult>(this Task<Result<T>> task, Func<T, TResult> map) =>
        (await task).Map(map);

    public static async Task<Result<T>> OnFailure<T>(this Task<Result<T>> task, Func<Exception, Task> handler) =>
        await (await task).OnFailure(handler);

    /// <summary>Runs the action once the task has completed, whatever its outcome.</summary>
    public static async Task<Result<T>> Finally<T>(this Task<Result<T>> task, Action action)
    {
        try
        {
            return await task;
        }
        finally
        {
            action();
        }
    }
}
