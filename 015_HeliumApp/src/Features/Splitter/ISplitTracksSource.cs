/*
 * Four ways to add split tracks: from a cue file, equal parts, a shared length given as DateTime,
 * or subtracks, the last one asynchronously.
 */
namespace Helium.App.Features.Splitter;

public interface ISplitTracksSource
{
    void AddTracksFromCueFile(string filename, string sourceFile);
    
    void AddTracksFromEqualParts(string filename, int parts);
    
    void AddTracksWithSameLength(string filename, DateTime length);

    Task AddTracksFromSubtracksAsync(string filename);
}
