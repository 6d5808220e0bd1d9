/*
 * The outcome of a step: a value, or the exception that stopped it. The members pass a failure on
 * untouched, so a chain runs until the first failure and MatchError then hands that exception to
 * the error handler.
 */
namespace FunctionalProgramming;

public sealed class Result<T>
{
    private readonly T _value;
    private readonly Exception? _exception;

    private Result(T value, Exception? exception)
    {
        _value = value;
        _exception = exception;
    }

    internal static Result<T> Ok(T value) => new(value, null);

    internal static Result<T> Failure(Exception exception) => new(default!, exception);

    /// <summary>Runs the action on a value; returns this result.</summary>
    public Result<T> Tap(Action<T> action)
    {
        if (_exception is null)
        {
            action(_value);
        }

        return this;
    }

    /// <summary>Runs the function on a value and awaits it; the task ends with this result.</summary>
    public async Task<Result<T>> Tap(Func<T, Task> action)
    {
        if (_exception is null)
        {
            await action(_value);
        }

        return this;
    }

    public Task<Result<TResult>> Bind<TResult>(Func<T, Task<Result<TResult>>> bind) =>
        _exception is null ? bind(_value) : Task.FromResult(Result<TResult>.Failure(_exception));

    public Result<TResult> SelectMany<TOther, TResult>(Func<T, Result<TOther>> bind, Func<T, TOther, TResult> project)
    {
        if (_exception is not null)
        {
            return Result<TResult>.Failure(_exception);
        }

        var other = bind(_value);
        return other._exception is null
            ? Result<TResult>.Ok(project(_value, other._value))
            : Result<TResult>.Failure(other._exception);
    }

    internal Result<TResult> Map<TResult>(Func<T, TResult> map) =>
        _exception is null ? Result<TResult>.Ok(map(_value)) : Result<TResult>.Failure(_exception);

    /// <summary>Hands a failure to onError, or a value to onSuccess when one is given.</summary>
    public Task MatchError(Func<Exception, Task> onError, Func<T, Task>? onSuccess = null) =>
        _exception is not null ? onError(_exception)
        : onSuccess is not null ? onSuccess(_value)
        : Task.CompletedTask;

    /// <summary>Hands a failure to the handler and awaits it; the task ends with this result.</summary>
    public async Task<Result<T>> OnFailure(Func<Exception, Task> handler)
    {
        if (_exception is not null)
        {
            await handler(_exception);
        }

        return this;
    }
}
