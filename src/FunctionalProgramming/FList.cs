/*
 * An immutable singly linked list. Adding at the front shares the existing list, so AddFirst and
 * AddRangeFirst leave the list they are called on unchanged. Enumeration runs from the front.
 */
using System.Collections;

namespace FunctionalProgramming;

public sealed class FList<T> : IEnumerable<T>
{
    private readonly T _head;
    private readonly FList<T>? _tail;

    private FList(T head, FList<T>? tail)
    {
        _head = head;
        _tail = tail;
    }

    public static FList<T> Empty { get; } = new(default!, null);

    /// <summary>FList.Empty converts to the empty list of every element type.</summary>
    public static implicit operator FList<T>(FList _) => Empty;

    private bool IsEmpty => _tail is null;

    /// <summary>A new list with the item in front of this one.</summary>
    public FList<T> AddFirst(T item) => new(item, this);

    /// <summary>A new list with the items, in their order, in front of this one.</summary>
    public FList<T> AddRangeFirst(FList<T> items) => PrependAll(items.Reverse(), this);

    /// <summary>The values of the options that the chooser gives, in order; None is dropped.</summary>
    public FList<TResult> Choose<TResult>(Func<T, Option<TResult>> chooser) =>
        this.SelectMany(item => chooser(item)).ToFList();

    /// <summary>The lists that the selector gives, joined in order into one list.</summary>
    public FList<TResult> SelectMany<TResult>(Func<T, IEnumerable<TResult>> selector) =>
        Enumerable.SelectMany(this, selector).ToFList();

    internal static FList<T> PrependAll(IEnumerable<T> reversedItems, FList<T> list)
    {
        foreach (var item in reversedItems)
        {
            list = list.AddFirst(item);
        }

        return list;
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (var node = this; !node.IsEmpty; node = node._tail!)
        {
            yield return node._head;
        }
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

/// <summary>The type of FList.Empty, the empty list before its element type is known.</summary>
public sealed class FList
{
    private FList()
    {
    }

    public static FList Empty { get; } = new();
}
