/*
 * Declares file existence, extension and path-combining helpers, plus applying path redirects to a
 * path.
 */
namespace Helium.Api.Models.V4.Interfaces;

public interface IFileSystem
{
    bool FileExists(string fileName);
    string GetExtension(string fileName);
    string PathCombine(string path1, string path2);
    string PathCombine(string path1, string path2, string path3);
    string ApplyPathRedirects(string path);
}
