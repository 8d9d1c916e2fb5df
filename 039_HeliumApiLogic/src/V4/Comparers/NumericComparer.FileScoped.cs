/*
 * Wraps the static logical string comparison in an IComparer<string>, so LINQ ordering calls can
 * take it as a comparer.
 */
using System.Collections.Generic;

namespace Helium.Api.Logic.V4.Comparers;

public class NumericComparer : IComparer<string>
{
    public int Compare(string? x, string? y)
    {
        return StringLogicalComparer.Compare(x, y);
    }
}
