/*
 * Caching of function results by argument.
 */
using System.Collections.Concurrent;

namespace FunctionalProgramming;

public static class Memoization
{
    /// <summary>A function that calls the given one once per distinct argument and then answers from its cache.</summary>
    public static Func<TIn, TOut> Memoize<TIn, TOut>(Func<TIn, TOut> function) where TIn : notnull
    {
        var cache = new ConcurrentDictionary<TIn, TOut>();
        return argument => cache.GetOrAdd(argument, function);
    }
}
