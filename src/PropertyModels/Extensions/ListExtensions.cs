/*
 * List helpers: Remove drops every item that matches a predicate and tells whether any matched.
 */
namespace PropertyModels.Extensions;

public static class ListExtensions
{
    public static bool Remove<T>(this IList<T> list, Func<T, bool> predicate)
    {
        var removed = false;
        for (var i = list.Count - 1; i >= 0; i--)
        {
            if (predicate(list[i]))
            {
                list.RemoveAt(i);
                removed = true;
            }
        }

        return removed;
    }
}
