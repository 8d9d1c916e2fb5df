/*
 * Progress reporting contract in which every argument is optional: the count and flag arguments
 * default to null and the status text defaults to an empty string.
 */
namespace Helium.App.Features.TagToFilename.Interfaces;

public interface ITagToFilenameStatus
{
    void ReportProgress(int? current = null,
        int? total = null,
        bool? indefinite = null,
        string currentStatus = "");
}
