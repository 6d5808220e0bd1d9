/*
 * Task helpers that are called as plain static methods.
 */
namespace FunctionalProgramming;

public static class TaskEx
{
    /// <summary>Wraps a value that is already computed in a completed task.</summary>
    public static Task<T> Return<T>(T value) => Task.FromResult(value);
}
