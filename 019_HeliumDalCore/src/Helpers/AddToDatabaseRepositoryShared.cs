/*
 * Derives album-level tag values while files are added to the database, working from an in-memory
 * list of existing albums and the list of files added so far. The album artist and the album
 * artist sort order are resolved for one album id, and fall back to the configured various-artists
 * text when no single value applies. The subtitle is taken from the first added file of the album
 * that has one. GetAlbumArtistOpt also adds individual album artist names to a set supplied by the
 * caller, so that set can build up across calls.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Abstractions.Interfaces;

namespace Helium.Dal.Core.Helpers;

public class AddToDatabaseRepositoryShared
{
    /// <summary>
    /// Returns the stored AlbumArtistText of the album that matches albumId, or
    /// generalSettings.VariousArtists when no album matches. isVariousArtists starts as true and
    /// stays true for a missing album; for a found album it is true only when the text equals
    /// "various artists", ignoring case. For example, "Various Artists" gives true and collects no
    /// names, while "Queen" with a non-empty albumName adds every non-empty holder.Artist to
    /// addedAlbumArtists.
    /// </summary>
    public static string GetAlbumArtistOpt(int albumId,
                                           string albumName,
                                           List<AddAlbumItem> existingAlbums,
                                           IGeneralSettings generalSettings,
                                           HashSet<string> addedAlbumArtists,
                                           out bool isVariousArtists)
    {
        var result = string.Empty;
        isVariousArtists = true;

        var album = existingAlbums.FirstOrDefault(x => x.AlbumId == albumId);

        if (album != null)
        {
            isVariousArtists = album.AlbumArtistText != null && album.AlbumArtistText.Equals("various artists", StringComparison.InvariantCultureIgnoreCase);

            result = album.AlbumArtistText;

            if (!isVariousArtists && !string.IsNullOrEmpty(albumName))
            {
                if (album.AlbumArtists is null)
                {
                    // Setting the list on the shared album entry in existingAlbums means the loop
                    // below runs zero times instead of failing on null, and later readers see an
                    // empty list.
                    album.AlbumArtists = [];
                }

                foreach (var holder in album.AlbumArtists)
                {
                    if (!string.IsNullOrEmpty(holder.Artist))
                    {
                        addedAlbumArtists.Add(holder.Artist);
                    }
                }
            }
        }
        else
        {
            result = generalSettings.VariousArtists;
        }

        return result;
    }

    /// <summary>
    /// The comparison on a null AlbumArtists list is lifted to null, which counts as false, so only
    /// a found album with two or more artists returns true.
    /// </summary>
    public static bool HasAlbumMultipleArtists(int albumId, List<AddAlbumItem> existingAlbums)
    {
        var album = existingAlbums.FirstOrDefault(x => x.AlbumId == albumId);

        if (album is null)
        {
            return false;
        }

        return album.AlbumArtists?.Count > 1;
    }
    
    /// <summary>
    /// An album with several album artists gets the text that databaseHelpers builds from those
    /// artists. Otherwise the sort orders of the added files for the album are collected without
    /// regard to case. One distinct value is returned as it is, two or more give VariousArtists,
    /// and no files give an empty string. For example, "Beatles, The" and "beatles, the" count as
    /// one value.
    /// </summary>
    public static string GetAlbumArtistSortOrderOpt(int albumId, List<AddAlbumItem> existingAlbums, IDatabaseHelpers databaseHelpers,
                                                    List<AddFileItem> addedFiles, IGeneralSettings generalSettings)
    {
        // Check if the album has multiple album artists
        if (HasAlbumMultipleArtists(albumId, existingAlbums))
        {
            var album = existingAlbums.FirstOrDefault(x => x.AlbumId == albumId);

            if (album is null)
            {
                return string.Empty;
            }

            return databaseHelpers.AlbumArtistVisualText(album.AlbumArtists);
        }

        // If not the get all files belonging to this album

        var albumFiles = addedFiles.Where(f => f.AlbumId == albumId);

        var result = string.Empty;

        var albumFilesHash = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

        foreach (var f in albumFiles.ToList())
        {
            albumFilesHash.Add(f.AlbumArtistSortOrder);
        }

        if (albumFilesHash.Count == 1)
        {
            result = albumFilesHash.First();
        }
        else if (albumFilesHash.Count > 1)
        {
            result = generalSettings.VariousArtists;
        }

        return result;
    }

    /// <summary>
    /// Scans the added files for this album in list order and returns the first non-empty
    /// AlbumSubtitle, or an empty string when there are no such files or none has a subtitle.
    /// </summary>
    public static string GetAlbumSubtitle(int albumId, List<AddFileItem> addedFiles)
    {
        try
        {
            var albumFiles = addedFiles.Where(f => f.AlbumId == albumId);

            var files = albumFiles.ToArray();

            if (files.Length == 0)
            {
                return string.Empty;
            }

            foreach (var file in files.ToList())
            {
                if (!string.IsNullOrEmpty(file.AlbumSubtitle))
                {
                    return file.AlbumSubtitle;
                }
            }

            return string.Empty;
        }
        catch (InvalidOperationException)
        {
            // An InvalidOperationException raised while the files are enumerated also produces an
            // empty subtitle instead of propagating.
            return string.Empty;
        }
    }
}
