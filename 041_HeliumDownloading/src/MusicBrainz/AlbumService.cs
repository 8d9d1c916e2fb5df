/*
 * Searches MusicBrainz for releases that match a download payload and turns the hits into plugin
 * search results. It also finds one cover image address for a single release.
 * GetTrackInformationSearch gets a field-qualified query from GetSearchArgument, together with a
 * flag saying whether the hits still need an artist check. It then narrows the hits in two stages,
 * artist match and a score of 80 or more, and each stage falls back to the wider set if it would
 * leave nothing.
 */
using System.Text;
using System.Web;
using System.Text.Json;
using System.Linq;
using BrateRix.Abstractions.Entities;
using MetaBrainz.MusicBrainz;
using MetaBrainz.MusicBrainz.Interfaces.Entities;
using MetaBrainz.MusicBrainz.Interfaces.Searches;

namespace Helium.Downloading.MusicBrainz;

public class AlbumService
{
    public async Task<List<PluginTrackSearchResult>> GetTrackInformationSearch(TrackDownloadPayload payload)
    {
        Query query = new Query(appName: "helium", appVersion: "1.0");

        (string argument, bool checkArtist) = GetSearchArgument(payload);
        ISearchResults<ISearchResult<IRelease>> results = await query.FindReleasesAsync(argument, null, null, false);
        IEnumerable<ISearchResult<IRelease>> filtered = results.Results;
        
        if (checkArtist)
        {
            // Only the first credited artist is compared, case-insensitively, with the payload's
            // artist. In AlbumArtist mode with an artist given, this step is skipped because the
            // query already restricts the artist.
            filtered = filtered.Where(x => x.Item?.ArtistCredit?.First().Artist?.Name?.ToLowerInvariant() == payload.Artist.ToLowerInvariant());
        }

        // The hits are made into an array once, so the emptiness check and the score filter below
        // don't run the artist filter again.
        ISearchResult<IRelease>[] match80 = filtered as ISearchResult<IRelease>[] ?? filtered.ToArray();

        // If the artist check removed every hit, all search results are used again instead of
        // returning nothing.
        if (!match80.Any())
        {
            filtered = results.Results;
            match80 = filtered as ISearchResult<IRelease>[] ?? filtered.ToArray();
        }

        // Keeps hits scoring at least 80. If none reach 80, every remaining hit is kept, so hits
        // scoring 75 and 60 both pass through.
        IEnumerable<ISearchResult<IRelease>> onlyThoseWithScore80 = match80.Where(x => x.Score >= 80);
        if (!onlyThoseWithScore80.Any())
        {
            onlyThoseWithScore80 = match80;
        }
        
        List<PluginTrackSearchResult> searchResults = new List<PluginTrackSearchResult>();

        foreach (var result in onlyThoseWithScore80)
        {
            Guid id = result.Item.Id;

            // Only the first artist credit goes into the "Artist - Title" text, and a missing name
            // becomes a placeholder.
            string artist = result.Item.ArtistCredit?.First()?.Artist?.Name;

            if (string.IsNullOrEmpty(artist))
            {
                artist = "Unknown artist";
            }
            
            PluginTrackSearchResult searchResult = new PluginTrackSearchResult
            {
                Id = result.Item.Id.ToString(),
                Title = $"{artist} - {result.Item.Title}",
                Score = result.Score
            };

            // The result is freshly built, so these fields start empty and each is filled from the
            // first entry of the release data. An empty or null list just leaves the field null.
            if (String.IsNullOrEmpty(searchResult.CatalogNumber))
            {
                searchResult.CatalogNumber = result.Item.LabelInfo?.FirstOrDefault()?.CatalogNumber;
            }

            if (String.IsNullOrEmpty(searchResult.Label))
            {
                searchResult.Label = result.Item.LabelInfo?.FirstOrDefault()?.Label?.Name;
            }

            if (String.IsNullOrEmpty(searchResult.Barcode))
            {
                searchResult.Barcode = result.Item.Barcode;
            }

            if (String.IsNullOrEmpty(searchResult.Genre))
            {
                searchResult.Genre = result.Item.Genres?.FirstOrDefault()?.Name;
            }

            if (String.IsNullOrEmpty(searchResult.Country))
            {
                searchResult.Country = result.Item.Country;
            }

            if (String.IsNullOrEmpty(searchResult.Format))
            {
                searchResult.Format = result.Item.Media?.FirstOrDefault()?.Format;
            }

            if (String.IsNullOrEmpty(searchResult.Year))
            {
                searchResult.Year = result.Item.Date?.Year.ToString();
            }

            searchResult.ResourceUrl = $"https://musicbrainz.org/release/{result.Item.Id}";

            var album = result.Item;

            if (album.CoverArtArchive != null)
            {
                int count = album.CoverArtArchive.Count;
            }

            // The 250-pixel front thumbnail address is built from the release id, whether or not
            // the release reports any cover art.
            searchResult.ThumbnailUrl = $"https://coverartarchive.org/release/{searchResult.Id}/front-250";

            searchResults.Add(searchResult);
        }

        return searchResults;
    }

    /// <summary>
    /// Fetches the release's image list from the Cover Art Archive and returns the back image
    /// location, or the booklet image if there is no back image. Images are matched on equality of
    /// their whole Types value. Returns an empty string when neither image is found or when
    /// anything in the fetch throws.
    /// </summary>
    public async Task<string> GetPictureUrl(IRelease release)
    {
        string url = String.Empty;

        try
        {
            var coverArtQuery = new MetaBrainz.MusicBrainz.CoverArt.CoverArt();
            var result = await coverArtQuery.FetchReleaseAsync(release.Id);
            var back = result.Images.FirstOrDefault(x => x.Types == MetaBrainz.MusicBrainz.CoverArt.CoverArtType.Back);
            if (back != null && back.Location != null)
            {
                url = back.Location.ToString();
            }

            if (string.IsNullOrEmpty(url))
            {
                var booklet = result.Images.FirstOrDefault(x => x.Types == MetaBrainz.MusicBrainz.CoverArt.CoverArtType.Booklet);
                if (booklet != null && booklet.Location != null)
                {
                    url = booklet.Location.ToString();
                }
            }

            return url;
        }
        catch (Exception)
        {
            return String.Empty;
        }
    }

    /// <summary>
    /// Builds the search text for the payload's mode and reports whether the caller must still
    /// filter by artist. Album and artist are lower-cased and trimmed, and one trailing "!" is
    /// dropped from the album, so " Help! " becomes "help". Barcode and CatalogNumber modes search
    /// only that field and leave the artist check on. Any other mode gives an empty argument.
    /// </summary>
    private static (string, bool) GetSearchArgument(TrackDownloadPayload payload)
    {
        string argument = string.Empty;
        StringBuilder builder = new StringBuilder();
        
        string album = payload.Album.ToLowerInvariant().Trim();
        if (album.EndsWith("!"))
        {
            album = album.Substring(0, album.Length - 1);
        }

        string artist = payload.Artist.ToLowerInvariant().Trim();
        string barcode = payload.Barcode.Trim();
        string catalogNumber = payload.CatalogNumber.Trim();
        bool checkArtist = true;
        
        switch (payload.Mode)
        {
            case TrackDownloadMode.AlbumArtist:
                builder.Append(album);
                if (!string.IsNullOrEmpty(artist))
                {
                    // The artist is added as a quoted field clause, for example abbey road AND
                    // artist:"the beatles", so the later artist filter is switched off.
                    builder.Append($" AND artist:\"{artist}\"");
                    checkArtist = false;
                }
                argument = builder.ToString();
                break;
            case TrackDownloadMode.Barcode:
                argument = $"barcode:{barcode}";
                break;
            case TrackDownloadMode.CatalogNumber:
                // Spaces are removed from the catalogue number, so "ABC 123" is searched as
                // catno:ABC123.
                argument = $"catno:{catalogNumber.Replace(" ", "")}";
                break;
        }

        return (argument, checkArtist);
    }
}
