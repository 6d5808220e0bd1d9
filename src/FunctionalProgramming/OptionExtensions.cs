/*
 * Ways into Option: wrapping a value that may be null, a type test, a dictionary look-up, and Map
 * with both type arguments given.
 */
namespace FunctionalProgramming;

public static class OptionExtensions
{
    /// <summary>Some of the value, or None when it is null.</summary>
    public static Option<T> AsOption<T>(this T? value) => Option<T>.Some(value);

    /// <summary>Some of the value when it is a TTarget, otherwise None.</summary>
    public static Option<TTarget> AsOption<TTarget>(this object? value) =>
        value is TTarget target ? Option<TTarget>.Some(target) : default;

    /// <summary>The same as Prelude.Some, written after the value.</summary>
    public static Option<T> Some<T>(this T? value) => Option<T>.Some(value);

    /// <summary>Map with explicit type arguments, for example to upcast the value.</summary>
    public static Option<TResult> Map<T, TResult>(this Option<T> option, Func<T, TResult?> map) => option.Map(map);

    public static Option<TValue> GetValueOrNone<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key) =>
        dictionary.TryGetValue(key, out var value) ? Option<TValue>.Some(value) : default;
}
