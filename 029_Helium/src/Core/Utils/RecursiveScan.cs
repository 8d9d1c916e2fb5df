using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Helium.Abstractions.Interfaces;

namespace Helium.Core.Utils
{
    /// <summary>
    /// Lists the files under a folder and all its subfolders, keeping only those whose extension is
    /// in the filter list.
    /// </summary>
    public class RecursiveScan : IRecursiveScan
    {
        /// <summary>
        /// Extensions are compared ignoring case (".MP3" matches ".mp3"). Folders that cannot be
        /// read are skipped; a missing root gives an empty list.
        /// </summary>
        public List<string> RecursiveScanPath(string rootPath, List<string> filterList = null, ICancellation cancellation = null)
        {
            var result = new List<string>();
            if (string.IsNullOrEmpty(rootPath) || !Directory.Exists(rootPath))
                return result;

            var folders = new Stack<string>();
            folders.Push(rootPath);
            while (folders.Count > 0)
            {
                cancellation?.GetCancellationToken.ThrowIfCancellationRequested();

                var folder = folders.Pop();
                try
                {
                    foreach (var file in Directory.GetFiles(folder).OrderBy(x => x, StringComparer.OrdinalIgnoreCase))
                    {
                        if (filterList == null || filterList.Contains(Path.GetExtension(file), StringComparer.OrdinalIgnoreCase))
                            result.Add(file);
                    }

                    foreach (var subFolder in Directory.GetDirectories(folder).OrderByDescending(x => x, StringComparer.OrdinalIgnoreCase))
                        folders.Push(subFolder);
                }
                catch (UnauthorizedAccessException)
                {
                }
                catch (IOException)
                {
                }
            }

            return result;
        }
    }
}
