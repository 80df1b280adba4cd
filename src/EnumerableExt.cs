using System;
using System.Collections.Generic;
using System.Linq;

public static class EnumerableExt
{
    public static HashSet<T> ToSet<T>(this IEnumerable<T> source)
    {
        return new HashSet<T>(source);
    }

    /// <summary>
    /// The elements over and over, without end (nothing when there are none).
    /// </summary>
    public static IEnumerable<T> InfiniteCycle<T>(this IEnumerable<T> source)
    {
        var items = source.ToList();
        while (items.Count > 0)
        {
            foreach (var item in items)
            {
                yield return item;
            }
        }
    }

    /// <summary>
    /// The first element, or fallback() when there is none.
    /// </summary>
    public static T FirstOr<T>(this IEnumerable<T> source, Func<T> fallback)
    {
        foreach (var item in source)
        {
            return item;
        }
        return fallback();
    }

    /// <summary>
    /// The last element, or fallback() when there is none.
    /// </summary>
    public static T LastOr<T>(this IEnumerable<T> source, Func<T> fallback)
    {
        var items = source.ToList();
        return items.Count > 0 ? items[items.Count - 1] : fallback();
    }
}
