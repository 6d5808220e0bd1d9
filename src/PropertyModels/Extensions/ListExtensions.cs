/*
 * List helpers: Remove drops every item that matches a predicate.
 */
namespace PropertyModels.Extensions;

public static class ListExtensions
{
    public static void Remove<T>(this IList<T> list, Func<T, bool> predicate)
    {
        for (var i = list.Count - 1; i >= 0; i--)
        {
            if (predicate(list[i]))
            {
                list.RemoveAt(i);
            }
        }
    }
}
