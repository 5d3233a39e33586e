/*
 * Wraps a single value as a one-element sequence.
 */
using System.Collections.Generic;

public static class IEnumerableExtensions
{
    public static IEnumerable<T> SingleItemAsEnumerable<T>(this T item)
    {
        yield return item;
    }
}
