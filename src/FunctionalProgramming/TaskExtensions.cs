/*
 * Sequencing for tasks. Then starts its continuation only after the task has completed, and a
 * continuation that returns a task is awaited in turn, so a chain of Then runs its steps one after
 * another. A failed or cancelled task skips the continuations and passes its exception on.
 */
namespace FunctionalProgramming;

public static class TaskExtensions
{
    /// <summary>A task already completed with the value.</summary>
    public static Task<T> AsTask<T>(this T value) => Task.FromResult(value);

    public static async Task Then(this Task task, Action next)
    {
        await task;
        next();
    }

    public static async Task Then(this Task task, Func<Task> next)
    {
        await task;
        await next();
    }

    public static async Task<TResult> Then<TResult>(this Task task, Func<TResult> next)
    {
        await task;
        return next();
    }

    public static async Task<TResult> Then<TResult>(this Task task, Func<Task<TResult>> next)
    {
        await task;
        return await next();
    }

    public static async Task Then<T>(this Task<T> task, Action<T> next) => next(await task);

    public static async Task Then<T>(this Task<T> task, Func<T, Task> next) => await next(await task);

    public static async Task<TResult> Then<T, TResult>(this Task<T> task, Func<T, TResult> next) => next(await task);

    public static async Task<TResult> Then<T, TResult>(this Task<T> task, Func<T, Task<TResult>> next) =>
        await next(await task);

    public static async Task<TResult> Select<T, TResult>(this Task<T> task, Func<T, TResult> selector) =>
        selector(await task);

    /// <summary>Drops the task's result; the returned task still completes with it.</summary>
    public static Task Ignore<T>(this Task<T> task) => task;

    /// <summary>Runs the asynchronous body and disposes the resource once the body's task has completed.</summary>
    public static async Task<TResult> Using<T, TResult>(this T resource, Func<T, Task<TResult>> body) where T : IDisposable
    {
        using (resource)
        {
            return await body(resource);
        }
    }
}
