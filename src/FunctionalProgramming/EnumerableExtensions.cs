/*
 * Sequence helpers: ForEach in its plain, indexed and asynchronous forms, and ToFList.
 */
namespace FunctionalProgramming;

public static class EnumerableExtensions
{
    public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
    {
        foreach (var item in items)
        {
            action(item);
        }
    }

    /// <summary>Passes each item with its zero-based position.</summary>
    public static void ForEach<T>(this IEnumerable<T> items, Action<T, int> action)
    {
        var index = 0;
        foreach (var item in items)
        {
            action(item, index++);
        }
    }

    /// <summary>Runs the function for one item after another, each once the previous task has completed.</summary>
    public static async Task ForEach<T>(this IEnumerable<T> items, Func<T, Task> action)
    {
        foreach (var item in items)
        {
            await action(item);
        }
    }

    /// <summary>An FList with the items in the same order.</summary>
    public static FList<T> ToFList<T>(this IEnumerable<T> items) => FList<T>.PrependAll(items.Reverse(), FList<T>.Empty);
}
