/*
 * Walks a directory tree from a root path and returns path strings, with an optional filter list
 * and cancellation.
 */
using System.Collections.Generic;

namespace Helium.Abstractions.Interfaces
{
    public interface IRecursiveScan
    {
        List<string> RecursiveScanPath(string rootPath, List<string> filterList = null, ICancellation cancellation = null);
    }
}
