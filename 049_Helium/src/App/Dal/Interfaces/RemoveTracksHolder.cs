/*
 * Bundles id collections for removed albums, labels and artists and for affected albums and
 * artists, with no behavior of its own.
 */
using Helium.Abstractions.Interfaces;
using Helium.Core.Utils;

namespace Helium.App.Dal.Interfaces;

public class RemoveTracksHolder
{
    public List<int>? RemovedAlbums { get; set; }
    public List<int> RemovedLabels { get; set; }
    /// <summary>
    /// Being a set, adding the same album id twice keeps a single entry.
    /// </summary>
    public HashSet<int> AffectedAlbums { get; set; }
    public HashSet<int>? AffectedArtists { get; set; }
    public List<int>? RemovedArtists { get; set; }

    public RemoveTracksHolder()
    {
        
    }
}
