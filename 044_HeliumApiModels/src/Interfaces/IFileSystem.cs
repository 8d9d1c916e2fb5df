/*
 * Puts file checks, extension lookup, joining two or three path parts, and path redirects behind
 * an interface.
 */
namespace Helium.Api.Models.Interfaces;

public interface IFileSystem
{
	bool FileExists(string fileName);

	string GetExtension(string fileName);

	string PathCombine(string path1, string path2);

	string PathCombine(string path1, string path2, string path3);

	string ApplyPathRedirects(string path);
}
