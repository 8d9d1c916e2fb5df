/*
 * Reduces a list of folder paths to the topmost ones by dropping any path that contains the
 * current kept root, then returns the kept roots without their trailing separator.
 */
namespace Helium.App.Models.Classes
{
    public static class PathFlattener
    {
        public static List<string> FlattenPaths(List<string> paths)
        {
            List<string> flatPaths = new List<string>();
            List<string> orderedList = [.. paths];

            for (int i = 0; i < orderedList.Count; i++)
            {
                // The added backslash makes a root match only whole folder names: C:\Music\ is not
                // found inside C:\Music2\.
                orderedList[i] = orderedList[i] + "\\";
            }
            orderedList.Sort(StringComparer.OrdinalIgnoreCase);

            string currentPath = string.Empty;
            foreach (var path in orderedList)
            {
                if (string.IsNullOrEmpty(currentPath))
                {
                    currentPath = path;
                    continue;
                }

                // After sorting, C:\Music\ comes before C:\Music\Rock\, which contains it and is
                // skipped. D:\X\ does not contain it, so C:\Music\ is stored and D:\X\ becomes the
                // new root.
                if (path.Contains(currentPath, StringComparison.InvariantCultureIgnoreCase) == false)
                {
                    flatPaths.Add(currentPath);
                    currentPath = path;
                    continue;
                }

            }

            if (string.IsNullOrEmpty(currentPath) == false && flatPaths.IndexOf(currentPath) == -1)
                flatPaths.Add(currentPath);

            for (int i = 0; i < flatPaths.Count; i++)
            {
                flatPaths[i] = flatPaths[i].Substring(0, flatPaths[i].Length - 1);
            }

            return flatPaths;
        }
    }
}
