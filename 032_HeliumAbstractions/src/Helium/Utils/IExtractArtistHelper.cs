/*
 * Declares a helper contract: one method takes a string, and two properties expose string lists.
 */
namespace Helium.Utils
{
    public interface IExtractArtistHelper
    {
        System.Collections.Generic.List<string> ArtistList { get; }

        System.Collections.Generic.List<string> CommandList { get; }

        void PerformExtraction(string data);
    }
}
