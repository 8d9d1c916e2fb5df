/*
 * Declares an artist extractor. PerformExtraction takes a raw string, and the list, full-string
 * and multiple-artist members then expose its result.
 */
using System.Collections.Generic;

namespace Helium.Abstractions.Interfaces.Helpers; 

public interface IExtractArtistHelper {

    public List<string> ArtistList { get; }
    public List<string> CommandList { get; }
    public void PerformExtraction(string data);
    public string FullString { get; }
    public string FullStringForSave { get; }
    bool HasMultipleArtists { get; }
}
