/*
 * Reduces folder paths to the outermost ones. The paths are sorted and each is given a trailing
 * backslash; every path that contains the currently kept path is dropped. The backslashes are
 * trimmed off at the end, and empty input gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Helium.Models.Classes
{
    /// <summary>
    /// Flattens a list of unordered paths to a minimal flattened list of paths.
    /// </summary>
    public static class PathFlattener
    {
        public static List<string> FlattenPaths(List<string> paths)
        {
            List<string> output = new List<string>();

            List<string> sortedPaths = paths.OrderBy(x => x.Replace('\\', '\u0001'), StringComparer.OrdinalIgnoreCase).ToList();
            //Dit is nodig!
            for (int i = 0; i < sortedPaths.Count; i++)
                sortedPaths[i] = sortedPaths[i] + @"\";
            string currentPath = string.Empty;
            foreach (string path in sortedPaths)
            {
                if (string.IsNullOrEmpty(currentPath))
                    currentPath = path;
                else
                {
                    // The kept path may match anywhere in the string, not only at the start.
                    if (path.IndexOf(currentPath, StringComparison.InvariantCultureIgnoreCase) == -1)
                    {
                        output.Add(currentPath);
                        currentPath = path;
                    }
                }
            }
            // The last kept path is added here, because the loop adds a path only when a new one
            // replaces it.
            if (!string.IsNullOrEmpty(currentPath) && output.IndexOf(currentPath) == -1)
                output.Add(currentPath);

            //Remove last backslash
            for (int i = 0; i < output.Count; i++)
                output[i] = output[i].Substring(0, output[i].Length - 1);
            return output;
        }
    }
}
