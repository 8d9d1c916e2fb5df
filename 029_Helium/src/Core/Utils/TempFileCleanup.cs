/*
 * Deletes top-level files in one folder that match a pattern and were last written at least minAge
 * ago, returning how many it removed.
 */
using System;
using System.IO;

namespace Helium.Core.Utils;

/// <summary>Deletes aged-out working-folder transcode files so abandoned temp files
/// don't self-perpetuate an unbounded pile.</summary>
public static class TempFileCleanup
{
    public static int DeleteStale(string folder, string searchPattern, TimeSpan minAge)
    {
        if (!Directory.Exists(folder))
            return 0;

        // With minAge of 2 hours at 12:00 UTC, cutoff is 10:00, and a file written at exactly
        // 10:00 is deleted.
        var cutoff = DateTime.UtcNow - minAge;
        int deleted = 0;
        foreach (var path in Directory.EnumerateFiles(
                     folder, searchPattern, SearchOption.TopDirectoryOnly))
        {
            try
            {
                if (File.GetLastWriteTimeUtc(path) > cutoff)
                    continue;  // still young - may be a live encode
                File.Delete(path);
                deleted++;
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                // Locked / racy file - next import retries.
            }
        }
        // Files skipped after an IO or access error are not counted.
        return deleted;
    }
}
