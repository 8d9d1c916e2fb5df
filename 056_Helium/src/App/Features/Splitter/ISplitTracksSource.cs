/*
 * Contract for filling the splitter's track list from a cue sheet, from equal parts, from
 * fixed-length pieces, or asynchronously from subtracks.
 */
using System;
using System.Threading.Tasks;

namespace Helium.App.Features.Splitter;

public interface ISplitTracksSource
{
    void AddTracksFromCueFile(string filename, string sourceFile);
    void AddTracksFromEqualParts(string filename, int parts);
    void AddTracksWithSameLength(string filename, DateTime length);
    Task AddTracksFromSubtracksAsync(string filename);
}
