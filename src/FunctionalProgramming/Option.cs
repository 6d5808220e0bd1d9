/*
 * An optional value. The default value is None, a null value converts to None, and Some never
 * holds null, so Map with a function that yields null also gives None. Every member runs at once,
 * in the order of the chain. A member given a Task-returning function also calls it at once and
 * returns a task that completes once that function's task has completed.
 */
using System.Collections;

namespace FunctionalProgramming;

public readonly struct Option<T> : IEquatable<Option<T>>, IEnumerable<T>
{
    private readonly T _value;
    private readonly bool _hasValue;

    private Option(T value)
    {
        _value = value;
        _hasValue = true;
    }

    /// <summary>Some of the value, or None when the value is null.</summary>
    public static Option<T> Some(T? value) => value is null ? default : new Option<T>(value);

    public static implicit operator Option<T>(T? value) => Some(value);

    public static implicit operator Option<T>(OptionNone _) => default;

    public static bool operator ==(Option<T> left, Option<T> right) => left.Equals(right);

    public static bool operator !=(Option<T> left, Option<T> right) => !left.Equals(right);

    /// <summary>Runs the action on the value, if any, and returns this option.</summary>
    public Option<T> Tap(Action<T> action)
    {
        if (_hasValue)
        {
            action(_value);
        }

        return this;
    }

    /// <summary>Runs the function on the value, if any; the task ends with this option.</summary>
    public Task<Option<T>> Tap(Func<T, Task> action) =>
        _hasValue ? After(action(_value), this) : Task.FromResult(this);

    public Option<TResult> Map<TResult>(Func<T, TResult?> map) =>
        _hasValue ? Option<TResult>.Some(map(_value)) : default;

    /// <summary>Awaits the function's task and wraps its result; a null result gives None.</summary>
    public Task<Option<TResult>> Map<TResult>(Func<T, Task<TResult>> map) =>
        _hasValue ? Wrap(map(_value)) : Task.FromResult(default(Option<TResult>));

    public Option<TResult> Bind<TResult>(Func<T, Option<TResult>> bind) =>
        _hasValue ? bind(_value) : default;

    public Task<Option<TResult>> Bind<TResult>(Func<T, Task<Option<TResult>>> bind) =>
        _hasValue ? bind(_value) : Task.FromResult(default(Option<TResult>));

    public TResult Match<TResult>(Func<T, TResult> some, Func<TResult> none) =>
        _hasValue ? some(_value) : none();

    public void Match(Action<T> some, Action none)
    {
        if (_hasValue)
        {
            some(_value);
        }
        else
        {
            none();
        }
    }

    /// <summary>Runs the action whether or not there is a value.</summary>
    public void MatchAll(Action action) => action();

    public Option<T> Where(Func<T, bool> predicate) =>
        _hasValue && predicate(_value) ? this : default;

    public Option<TResult> Select<TResult>(Func<T, TResult> selector) => Map(selector);

    public Option<TResult> SelectMany<TOther, TResult>(Func<T, Option<TOther>> bind, Func<T, TOther, TResult> project)
    {
        var value = _value;
        return _hasValue ? bind(value).Map(other => project(value, other)) : default;
    }

    /// <summary>Runs the action only on None and returns this option.</summary>
    public Option<T> IfNone(Action action)
    {
        if (!_hasValue)
        {
            action();
        }

        return this;
    }

    /// <summary>Runs the action when there is a value and the predicate holds; returns this option.</summary>
    public Option<T> If(Func<T, bool> predicate, Action<T> action)
    {
        if (_hasValue && predicate(_value))
        {
            action(_value);
        }

        return this;
    }

    /// <summary>This option if it has a value, otherwise the fallback option.</summary>
    public Option<T> OrElse(Func<Option<T>> fallback) => _hasValue ? this : fallback();

    public T GetOrElse(T fallback) => _hasValue ? _value : fallback;

    public T GetOrElse(Func<T> fallback) => _hasValue ? _value : fallback();

    /// <summary>Throws a new TException at once on None; otherwise returns this option.</summary>
    public Option<T> ThrowIfNone<TException>() where TException : Exception, new() =>
        _hasValue ? this : throw new TException();

    public Option<T> ThrowIfNone(Func<Exception> exception) =>
        _hasValue ? this : throw exception();

    /// <summary>The value; throws InvalidOperationException on None.</summary>
    public T Unwrap() => _hasValue ? _value : throw new InvalidOperationException("The option has no value.");

    /// <summary>Drops the option; gives a completed task.</summary>
    public Task Ignore() => Task.CompletedTask;

    /// <summary>Ok with the value, or a failure holding the exception made on None.</summary>
    public Result<T> ToResult(Func<Exception> error) =>
        _hasValue ? Result<T>.Ok(_value) : Result<T>.Failure(error());

    public bool Equals(Option<T> other) =>
        _hasValue == other._hasValue && (!_hasValue || EqualityComparer<T>.Default.Equals(_value, other._value));

    public override bool Equals(object? obj) => obj is Option<T> other && Equals(other);

    public override int GetHashCode() => _hasValue ? EqualityComparer<T>.Default.GetHashCode(_value!) : 0;

    public override string ToString() => _hasValue ? $"Some({_value})" : "None";

    public IEnumerator<T> GetEnumerator()
    {
        if (_hasValue)
        {
            yield return _value;
        }
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    private static async Task<Option<T>> After(Task task, Option<T> option)
    {
        await task;
        return option;
    }

    private static async Task<Option<TResult>> Wrap<TResult>(Task<TResult> task) => Option<TResult>.Some(await task);
}

/// <summary>The type of Prelude.None; it converts to None of every option type.</summary>
public readonly struct OptionNone
{
}
