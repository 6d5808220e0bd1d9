/*
 * The entry points of the library, also used through "using static": Some and None for options,
 * Ok and Failure for results, and TryCatch and Try, which turn a thrown exception into a failure.
 */
namespace FunctionalProgramming;

public static class Prelude
{
    /// <summary>Converts to None of any option type and compares equal to it.</summary>
    public static OptionNone None => default;

    /// <summary>Some of Unit, the start of a chain that has no value of its own.</summary>
    public static Option<Unit> Some() => Option<Unit>.Some(Unit.Default);

    /// <summary>Some of the value, or None when it is null.</summary>
    public static Option<T> Some<T>(T? value) => Option<T>.Some(value);

    public static Result<T> Ok<T>(T value) => Result<T>.Ok(value);

    public static Result<T> Failure<T>(Exception exception) => Result<T>.Failure(exception);

    /// <summary>Runs the function and awaits its task; an exception thrown before or while it runs becomes a failure.</summary>
    public static async Task<Result<Unit>> TryCatch(Func<Task> action)
    {
        try
        {
            await action();
            return Ok(Unit.Default);
        }
        catch (Exception exception)
        {
            return Failure<Unit>(exception);
        }
    }

    /// <summary>Runs the function and awaits its task; an exception thrown before or while it runs becomes a failure.</summary>
    public static async Task<Result<T>> TryCatch<T>(Func<Task<T>> function)
    {
        try
        {
            return Ok(await function());
        }
        catch (Exception exception)
        {
            return Failure<T>(exception);
        }
    }

    /// <summary>Runs the function at once; an exception it throws becomes a failure.</summary>
    public static Result<T> Try<T>(Func<T> function)
    {
        try
        {
            return Ok(function());
        }
        catch (Exception exception)
        {
            return Failure<T>(exception);
        }
    }
}
