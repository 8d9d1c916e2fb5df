namespace Helium.App.Helpers;

/// <summary>
/// Paths as playlists write them: a file relative to the playlist's folder ("..\Album\01.mp3"), with forward
/// slashes on request. A file on another drive keeps its full path.
/// </summary>
public static class PathUtil
{
	public static string GetRelativePath(string filename, string basePath, bool useForwardSlashes = false)
	{
		string relative = Path.GetRelativePath(basePath, filename);
		return useForwardSlashes ? relative.Replace('\\', '/') : relative.Replace('/', '\\');
	}
}
