/*
 * The Option members for an option that is still on its way: each awaits the task and then does
 * what the Option member of the same name does.
 */
namespace FunctionalProgramming;

public static class TaskOptionExtensions
{
    /// <summary>Awaits the task; a null result gives None.</summary>
    public static async Task<Option<T>> AsOption<T>(this Task<T?> task) => Option<T>.Some(await task);

    public static async Task<Option<T>> Tap<T>(this Task<Option<T>> task, Action<T> action) =>
        (await task).Tap(action);

    public static async Task<Option<T>> Tap<T>(this Task<Option<T>> task, Func<T, Task> action) =>
        await (await task).Tap(action);

    public static async Task<Option<TResult>> Map<T, TResult>(this Task<Option<T>> task, Func<T, TResult?> map) =>
        (await task).Map(map);

    public static async Task<Option<TResult>> Map<T, TResult>(this Task<Option<T>> task, Func<T, Task<TResult>> map) =>
        await (await task).Map(map);

    public static async Task<Option<TResult>> Bind<T, TResult>(this Task<Option<T>> task, Func<T, Option<TResult>> bind) =>
        (await task).Bind(bind);

    public static async Task Match<T>(this Task<Option<T>> task, Func<T, Task> some, Func<Task> none) =>
        await (await task).Match(some, none);

    public static async Task<TResult> Match<T, TResult>(this Task<Option<T>> task, Func<T, Task<TResult>> some, Func<Task<TResult>> none) =>
        await (await task).Match(some, none);

    public static async Task<Option<T>> Where<T>(this Task<Option<T>> task, Func<T, bool> predicate) =>
        (await task).Where(predicate);

    public static async Task<Option<T>> OrElse<T>(this Task<Option<T>> task, Func<Option<T>> fallback) =>
        (await task).OrElse(fallback);

    /// <summary>Runs the function only on None and awaits it; the task ends with the same option.</summary>
    public static async Task<Option<T>> IfNone<T>(this Task<Option<T>> task, Func<Task> action)
    {
        var option = await task;
        if (option == Prelude.None)
        {
            await action();
        }

        return option;
    }
}
