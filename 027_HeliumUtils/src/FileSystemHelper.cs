using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;


namespace Helium.Utils
{
	public class FileSystemHelper
	{
		/// <summary>
		/// Retrieves the short path form of the specified path.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern uint GetShortPathName(
		string lpszLongPath,
		char[] lpszShortPath,
			 int cchBuffer);

		/// <summary>
		/// This function returns a shortened version of the given filename.
		/// </summary>
		/// <param name="long_name">Long path name.</param>
		/// <returns>Short path name.</returns>
		public static string ShortFileName(string long_name)
		{
			char[] shortname = new char[1024];
			// GetShortPathName returns the number of characters copied without the terminator, or
			// the required buffer size if 1024 is too small, or zero on failure, in which case an
			// empty string comes back.
			long length = GetShortPathName(long_name, shortname, shortname.Length);
			var shortname_string = new string(shortname);
			// The buffer is zero-filled past the result, so the returned count is what trims the
			// string, not a null terminator.
			return shortname_string.Substring(0, (int)length);
		}

		/// <summary>
		/// Generates a unique file name with a number suffix.
		/// </summary>
		/// <param name="source">The source string(non existent file).</param>
		public static string GenerateUniqueFilenameWithNumber(string source)
		{
			string filepath = Path.GetDirectoryName(source);
			string extension = Path.GetExtension(source);
			string filename = Path.GetFileNameWithoutExtension(source);

			int i = 1;
			bool uniquefilenameFound = false;
			while (!uniquefilenameFound)
			{
				// Numbering starts at 1 even when the plain name is free, so "song.mp3" becomes
				// "song(1).mp3", then "song(2).mp3" if that exists.
				string postfixedString = string.Format("{0}{1}({2}){3}", IncludeTrailingBackslash(filepath), filename, i, extension);

				if (!File.Exists(postfixedString))
				{
					return postfixedString;
				}
				else
				{
					i++;
				}
			}

			// Only reached if the loop ends without returning, which the shown loop never does.
			return string.Empty;
		}

		/// <summary>
		/// Checks that path includes a trailing backslash character.
		/// </summary>
		/// <param name="path">Path string.</param>
		/// <returns>String</returns>
		public static string IncludeTrailingBackslash(string path)
		{
			return path.EndsWith("\\") ? path : path + "\\";
		}

		/// <summary>
		/// Deletes a trailing backslash character if it exist.
		/// </summary>
		/// <param name="path">Path string.</param>
		/// <returns>String</returns>
		public static string ExcludeTrailingBackslash(string path)
		{
			// TrimEnd removes every trailing backslash, so "a\\\\" becomes "a"; a bare "\\"
			// becomes empty.
			return path.TrimEnd(new[] { '\\' });
		}

		/// <summary>
		/// Determines whether the given string contains a CD path or not.
		/// </summary>
		/// <param name="path">Path string.</param>
		public static bool IsCDPath(string path)
		{
			if (string.IsNullOrEmpty(path))
				return false;

			var comparisionType = StringComparison.OrdinalIgnoreCase;

			//If the path ends with a cd or disc part, return true.
			if (path.Length > 5)
			{
				// The tail windows of 3, 4 and 5 characters allow "cd1", "cd 1" and "cd 12"
				// endings; each window only checks its prefix, so "xcd" style endings also match.
				string startSubstring = path.Substring(path.Length - 4);
				if (startSubstring.StartsWith("cd ", comparisionType))
					return true;

				startSubstring = path.Substring(path.Length - 3);
				if (startSubstring.StartsWith("cd", comparisionType))
					return true;

				startSubstring = path.Substring(path.Length - 5);
				if (startSubstring.StartsWith("cd ", comparisionType))
					return true;
			}

			// Longer windows of 5, 6 and 7 characters do the same for "disc1", "disc 1" and "disc
			// 12" and their "disk" spellings.
			if (path.Length > 7)
			{
				string startSubstring = path.Substring(path.Length - 6);
				if (startSubstring.StartsWith("disc ", comparisionType))
					return true;

				if (startSubstring.StartsWith("disk ", comparisionType))
					return true;

				startSubstring = path.Substring(path.Length - 5);
				if (startSubstring.StartsWith("disc", comparisionType))
					return true;

				if (startSubstring.StartsWith("disk", comparisionType))
					return true;

				startSubstring = path.Substring(path.Length - 7);
				if (startSubstring.StartsWith("disc ", comparisionType))
					return true;

				if (startSubstring.StartsWith("disk ", comparisionType))
					return true;
			}

			//check for cd1, cd4 etc.

			var folderNames = path.Split(new[] { '\\' }).ToList();

			//first check if it ends with cd\
			if (folderNames == null || folderNames.Count == 0)
				return false;

			if (folderNames.Last() == null)
				return false;

			// A trailing backslash leaves an empty last element; dropping it makes "Album\\CD1\\"
			// test its "CD1" folder.
			if (folderNames.Last() == string.Empty)
				folderNames.RemoveAt(folderNames.Count - 1);

			if (folderNames.Last() == null)
				return false;

			var foldername = folderNames.Last();

			if (string.IsNullOrEmpty(foldername))
			{
				return false;
			}

			foldername = foldername.ToLower();

			//check through parts
			if (foldername.IndexOf("cd") != -1 || foldername.IndexOf("disc") != -1 || foldername.IndexOf("disk") != -1)
			{
				// After removing the words, only a number may remain, so "cd 2" passes and "cd
				// extra" does not.
				foldername = foldername.Replace("cd", string.Empty);
				foldername = foldername.Replace("disc", string.Empty);
				foldername = foldername.Replace("disk", string.Empty);
				foldername = foldername.Trim();

				int cdNo;
				// TryParse also accepts signs and surrounding spaces, so "cd -1" counts as a disc
				// folder.
				if (int.TryParse(foldername, out cdNo))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Removes cd/disc parts from a path, appropriate for use on an album/tags name.
		/// </summary>
		/// <param name="path">Path string.</param>
		public static string GetShortenedCdPath(string path)
		{
			StringComparison comparisionType = StringComparison.InvariantCultureIgnoreCase;

			// If the path ends with a cd or disc part, return the path without it.
			if (path.Length > 5)
			{
				string startSubstring = path.Substring(path.Length - 4);
				if (startSubstring.StartsWith("cd ", comparisionType))
					return path.Substring(0, path.Length - 4);

				startSubstring = path.Substring(path.Length - 3);
				if (startSubstring.StartsWith("cd", comparisionType))
					return path.Substring(0, path.Length - 3);

				startSubstring = path.Substring(path.Length - 5);
				if (startSubstring.StartsWith("cd ", comparisionType))
					return path.Substring(0, path.Length - 5);
			}

			if (path.Length > 7)
			{
				string startSubstring = path.Substring(path.Length - 6);
				if (startSubstring.StartsWith("disc ", comparisionType))
					return path.Substring(0, path.Length - 6);

				if (startSubstring.StartsWith("disk ", comparisionType))
					return path.Substring(0, path.Length - 6);

				startSubstring = path.Substring(path.Length - 5);
				if (startSubstring.StartsWith("disc", comparisionType))
					return path.Substring(0, path.Length - 5);

				if (startSubstring.StartsWith("disk", comparisionType))
					return path.Substring(0, path.Length - 5);

				startSubstring = path.Substring(path.Length - 7);
				if (startSubstring.StartsWith("disc ", comparisionType))
					return path.Substring(0, path.Length - 7);

				if (startSubstring.StartsWith("disk ", comparisionType))
					return path.Substring(0, path.Length - 7);
			}

			// When no disc suffix is found, the last path segment is dropped instead, so
			// "Music\\Album" returns "Music".
			int lastIndexOfBackSlash = path.LastIndexOf(Path.DirectorySeparatorChar);
			if (lastIndexOfBackSlash != -1)
				return path.Substring(0, lastIndexOfBackSlash);

			return path;
		}

		/// <summary>
		/// Determines whether this path starts with a CD part.
		/// </summary>
		/// <param name="path">Path string.</param>
		public static bool StartsWithCdPart(string path)
		{
			StringComparison comparisionType = StringComparison.InvariantCultureIgnoreCase;

			if (path.StartsWith("cd", comparisionType) || path.StartsWith("disc", comparisionType) ||
				 path.StartsWith("disk", comparisionType))
				return true;

			return false;
		}

		/// <summary>
		/// Determines whether parameter paths belongs to same album (cd1, cd2 etc. folders are parts of the same album)
		/// </summary>
		/// <param name="path1">First path.</param>
		/// <param name="path2">Second path.</param>
		public static bool IsSameAlbumByPath(string path1, string path2)
		{
			string path1Excluded = ExcludeTrailingBackslash(path1);
			string path2Excluded = ExcludeTrailingBackslash(path2);

			List<string> foldersPath1 = path1Excluded.Split(new[] { '\\' }).ToList();
			List<string> foldersPath2 = path2Excluded.Split(new[] { '\\' }).ToList();

			// Paths of different depth can never be parts of one album.
			if (foldersPath1.Count != foldersPath2.Count)
				return false;

			// Every folder except the last must match case-insensitively; only the last may
			// differ, and then both must be disc folders.
			for (int i = 0; i < foldersPath1.Count() - 1; i++)
			{
				if (!string.Equals(foldersPath1[i], foldersPath2[i], StringComparison.InvariantCultureIgnoreCase))
					return false;
			}

			string path1LastFolder = foldersPath1.Last();
			string path2LastFolder = foldersPath2.Last();

			bool isSameFolder;
			try
			{
				bool isCdPath = IsCDPath(path1LastFolder);
				bool isCdPath2 = IsCDPath(path2LastFolder);

				// Two identical non-disc folders give false here, since both must be disc folders.
				// The names must also match up to the disc marker, so "A CD1" and "B CD2" differ.
				isSameFolder = isCdPath && isCdPath2 && HasSameAlbumPart(path1LastFolder, path2LastFolder);
			}
			catch (InvalidOperationException)
			{
				isSameFolder = false;
			}

			return isSameFolder;
		}

		private static bool HasSameAlbumPart(string name1, string name2)
		{
			if (name1.Equals(name2, StringComparison.OrdinalIgnoreCase))
				return true;
			int len = 0;
			while (len < name1.Length && len < name2.Length && char.ToLowerInvariant(name1[len]) == char.ToLowerInvariant(name2[len]))
				len++;
			string common = name1.Substring(0, len).TrimEnd("0123456789 ([".ToCharArray());
			return common.EndsWith("cd", StringComparison.OrdinalIgnoreCase) || common.EndsWith("disc", StringComparison.OrdinalIgnoreCase) ||
				common.EndsWith("disk", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Returns common path parts in the given path.
		/// </summary>
		/// <param name="path1">First path.</param>
		public static string GetCommonPath(string path1)
		{
			List<string> foldersPath1 = path1.Split(new[] { '\\' }).ToList();

			var returnString = string.Empty;

			// The last element is skipped, so the result is the parent with a trailing backslash,
			// or empty for a path without backslashes.
			for (int i = 0; i < foldersPath1.Count() - 1; i++)
			{
				returnString = returnString + foldersPath1[i] + "\\";
			}

			return returnString;
		}

		/// <summary>
		/// Returns files folder name.
		/// </summary>
		/// <param name="index">File index.</param>
		/// <returns>String</returns>
		public static string IndexFolderName(int index)
		{
			// Integer division groups indexes into blocks of 2000: index 4500 gives "4000-6000";
			// 2000 itself starts "2000-4000", so the upper bound is exclusive.
			var chunk = (index / 2000) * 2000;
			return string.Format("{0}-{1}", chunk, chunk + 2000);
		}
	}
}
