/*
 * Splits a list, in order, into sublists of chunkSize items; five items by two give sizes 2, 2 and
 * 1.
 */
using System.Collections.Generic;
using System.Linq;

namespace Helium.Business;

public static class ListExtensions
{
    public static List<List<T>> ChunkBy<T>(this List<T> source, int chunkSize)
    {
        return source
            .Select((x, i) => new {Index = i, Value = x})
            .GroupBy(x => x.Index / chunkSize)
            .Select(x => x.Select(v => v.Value).ToList())
            .ToList();
    }
}
