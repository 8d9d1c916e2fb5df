/*
 * Walks an MTP device's folder tree to collect file paths, uploads local files, creates a file's
 * parent folder and prunes folders without files. RecursiveScanPath and ScanDir share the static
 * _foundFiles set. Each scan clears it, fills it depth first and returns that same set, so the
 * next scan empties what an earlier caller still holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MediaDevices;

namespace Helium.App.Classes;

public static class MtpHelper
{
    private static readonly HashSet<string> _foundFiles = [];

    public static HashSet<string> RecursiveScanPath(MediaDevice device, string rootPath)
    {
        _foundFiles.Clear();
        ScanDir(device, rootPath);
        return _foundFiles;
    }

    private static void ScanDir(MediaDevice device, string path)
    {
        // Any exception ends this folder's scan silently, and files already added stay in the set.
        try
        {
            foreach (string file in device.EnumerateFiles(path))
            {
                // Entries may be full paths or bare names; a bare name is joined to its parent, so
                // "a.jpg" under "\Phone\DCIM" becomes "\Phone\DCIM\a.jpg", stored lowercased.
                string fullPath = file.StartsWith(path) ? file : path + "\\" + file;
                _foundFiles.Add(fullPath.ToLowerInvariant());
            }

            foreach (string folder in device.EnumerateDirectories(path))
            {
                string fullPath = folder.StartsWith(path) ? folder : path + "\\" + folder;
                ScanDir(device, fullPath);
            }
        }
        catch
        {
            // Ignore inaccessible directories (e.g. Android/data)
        }
    }

    public static void EnsureDirectory(MediaDevice device, string dest)
    {
        // Takes everything before the last backslash, so "\Phone\Music\a.mp3" yields
        // "\Phone\Music"; a dest with no backslash makes Substring throw.
        String folderPath = dest.Substring(0, dest.LastIndexOf('\\'));
        if (!device.DirectoryExists(folderPath))
        {
            device.CreateDirectory(folderPath);
        }
    }

    public static void UploadFile(MediaDevice device, string source, string dest)
    {
        using (var fs = File.OpenRead(source))
        {
            device.UploadFile(fs, dest);
        }
    }

    public static void DeleteEmptyDirs(MediaDevice device, string dir)
    {
        if (string.IsNullOrEmpty(dir))
        {
            throw new ArgumentException("Starting directory is a null reference or an empty string: " + dir);
        }

        try
        {
            // Subfolders are pruned first, so a parent left empty by that pass can go too. Only
            // files are counted, and the starting folder itself is deleted if it holds none.
            foreach (var d in device.EnumerateDirectories(dir))
            {
                string fullPath = d.StartsWith(dir) ? d : dir + "\\" + d;
                DeleteEmptyDirs(device, fullPath);
            }

            if (!device.EnumerateFiles(dir).Any())
            {
                try
                {
                    device.DeleteDirectory(dir, false);
                }
                catch (IOException)
                {
                    // Directory might contain hidden files like .thumbnails that we didn't see
                }
                catch (UnauthorizedAccessException)
                {
                    // Protected system folders (e.g. Android/data)
                }
            }
        }
        catch (UnauthorizedAccessException)
        {
            // Ignore inaccessible directories
        }
    }
}
