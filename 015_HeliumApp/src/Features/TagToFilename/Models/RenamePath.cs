using System;
using System.Collections.Generic;

namespace Helium.App.Features.TagToFilename.Models;

/// <summary>
/// A source folder and the folder its files went to.
/// </summary>
public class RenamePath
{
    public string Source { get; set; }
    public string Destination { get; set; }
}

/// <summary>
/// Two pairs are the same when both folders match, ignoring case (Windows paths).
/// </summary>
public class RenamePathEqualityComparer : IEqualityComparer<RenamePath>
{
    public bool Equals(RenamePath x, RenamePath y)
    {
        if (ReferenceEquals(x, y)) return true;
        if (x == null || y == null) return false;
        return string.Equals(x.Source, y.Source, StringComparison.OrdinalIgnoreCase) &&
               string.Equals(x.Destination, y.Destination, StringComparison.OrdinalIgnoreCase);
    }

    public int GetHashCode(RenamePath obj)
    {
        return HashCode.Combine(obj.Source?.ToUpperInvariant(), obj.Destination?.ToUpperInvariant());
    }
}
