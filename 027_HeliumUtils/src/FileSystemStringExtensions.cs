namespace Helium.Utils
{
	/// <summary>
	/// FileSystemHelper's path helpers called on the path string itself.
	/// </summary>
	public static class FileSystemStringExtensions
	{
		public static string IncludeTrailingBackslash(this string path)
		{
			return FileSystemHelper.IncludeTrailingBackslash(path);
		}

		public static string ShortFileName(this string longName)
		{
			return FileSystemHelper.ShortFileName(longName);
		}
	}
}
