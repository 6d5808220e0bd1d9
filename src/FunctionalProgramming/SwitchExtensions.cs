/*
 * A switch written as a chain: value.Switch().Case(a, f).Case(b, g).OrDefault(d) calls the
 * function of the first case equal to the value, or gives d when no case matches. Only the chosen
 * function runs.
 */
namespace FunctionalProgramming;

public static class SwitchExtensions
{
    public static Switcher<T> Switch<T>(this T value) => new(value);
}

public readonly struct Switcher<T>
{
    private readonly T _value;

    internal Switcher(T value) => _value = value;

    public Switcher<T, TResult> Case<TResult>(T match, Func<TResult> result) =>
        new Switcher<T, TResult>(_value, null).Case(match, result);
}

public readonly struct Switcher<T, TResult>
{
    private readonly T _value;
    private readonly Func<TResult>? _chosen;

    internal Switcher(T value, Func<TResult>? chosen)
    {
        _value = value;
        _chosen = chosen;
    }

    public Switcher<T, TResult> Case(T match, Func<TResult> result) =>
        _chosen is null && EqualityComparer<T>.Default.Equals(_value, match) ? new(_value, result) : this;

    public TResult OrDefault(TResult fallback) => _chosen is null ? fallback : _chosen();
}
