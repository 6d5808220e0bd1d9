/*
 * The single value of a computation that has nothing to return, so that actions fit the same
 * Option and Result pipelines as functions.
 */
namespace FunctionalProgramming;

public readonly struct Unit : IEquatable<Unit>
{
    public static Unit Default => default;

    public bool Equals(Unit other) => true;

    public override bool Equals(object? obj) => obj is Unit;

    public override int GetHashCode() => 0;

    public override string ToString() => "()";
}
