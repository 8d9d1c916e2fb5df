/*
 * Builds a PluginArtist for a MusicBrainz artist id. GetArtist looks the artist up with its
 * relationships and copies the name, disambiguation, area, life span years and group type. When a
 * Discogs relationship exists, it fetches a second PluginArtist from Discogs through
 * DownloadFromDiscogs. MergeData then folds that Discogs record into the MusicBrainz one, so
 * MusicBrainz values are kept and Discogs only fills what is blank, zero or empty, except the
 * biography, where the longer text wins.
 */
using BrateRix.Abstractions.Entities;
using MetaBrainz.MusicBrainz;
using MetaBrainz.MusicBrainz.CoverArt;
using MetaBrainz.MusicBrainz.CoverArt.Interfaces;
using MetaBrainz.MusicBrainz.Interfaces.Entities;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Helium.Downloading.MusicBrainz;

public class MusicBrainzArtistService
{
    /// <summary>
    /// artistId must parse as a Guid; Guid.Parse throws FormatException otherwise and nothing in
    /// this method catches it, so callers receive the exception.
    /// </summary>
    public static async Task<PluginArtist> GetArtist(string artistId)
    {
        var artist = new PluginArtist();
        var query = new Query("helium", "1.0");
        var theArtist = await query.LookupArtistAsync(Guid.Parse(artistId), Include.Relationships);

        artist.Name = theArtist.Name;
        // The disambiguation is kept as the biography; MergeData may later replace it with a
        // longer Discogs text.
        artist.Biography = theArtist.Disambiguation;

        if (theArtist.Area != null)
        {
            artist.Country = theArtist.Area.Name;
        }

        if (theArtist.LifeSpan != null)
        {
            // A missing begin or end date leaves 0, which MergeData treats as unknown and fills
            // from the Discogs record.
            artist.Formed = theArtist.LifeSpan.Begin != null ? theArtist.LifeSpan.Begin.Year.Value : 0;
            artist.Disbanded = theArtist.LifeSpan.End != null ? theArtist.LifeSpan.End.Year.Value : 0;
        }

        artist.IsGroup = theArtist.Type != null && theArtist.Type.Equals("group", StringComparison.CurrentCultureIgnoreCase);

        // Only the first relationship whose type is discogs, compared case-insensitively, is used;
        // with no relationships or no match, url stays null and no Discogs request is made.
        var url = theArtist.Relationships?.FirstOrDefault(x => x.Type.Equals("discogs", StringComparison.CurrentCultureIgnoreCase))?.Url;
        if (url != null)
        {
            // Rewrites the Discogs web artist path into the API artists path so the Discogs
            // service can query it; a link in any other form passes through unchanged.
            artist.DiscogsUrl = url.ToString().Replace("https://www.discogs.com/artist/", "https://api.discogs.com/artists/");
            var secondaryArtist = await DownloadFromDiscogs(artist.DiscogsUrl);
            MergeData(artist, secondaryArtist);
        }

        return artist;
    }

    private static async Task<PluginArtist> DownloadFromDiscogs(string url)
    {
        var artistService = new Discogs.DiscogsArtistService(null);
        return await artistService.GetArtistInformationFromURL(url);
    }

    /// <summary>
    /// A target field is overwritten only when it is null, empty, zero or negative, or for lists
    /// when it is null or has no items. For example, target Formed 0 and source Formed 1975 gives
    /// 1975, while target Formed 1980 stays 1980.
    /// </summary>
    private static void MergeData(PluginArtist target, PluginArtist source)
    {
        if (string.IsNullOrEmpty(target.Name))
        {
            target.Name = source.Name;
        }

        if (string.IsNullOrEmpty(target.BornName))
        {
            target.BornName = source.BornName;
        }

        if (string.IsNullOrEmpty(target.Biography))
        {
            target.Biography = source.Biography;
        }

        // After the fill above, both biographies are compared and the longer one is kept. For
        // example, a 20-character disambiguation loses to a 400-character Discogs profile, while
        // equal lengths keep the MusicBrainz text.
        if (!string.IsNullOrEmpty(source.Biography) && !string.IsNullOrEmpty(target.Biography))
        {
            var sourceLength = source.Biography.Length;
            if (target.Biography.Length < sourceLength)
            {
                target.Biography = source.Biography;
            }
        }

        if (target.Formed <= 0)
        {
            target.Formed = source.Formed;
        }

        if (target.Disbanded <= 0)
        {
            target.Disbanded = source.Disbanded;
        }

        if (string.IsNullOrEmpty(target.Country))
        {
            target.Country = source.Country;
        }

        if (string.IsNullOrEmpty(target.ImageName))
        {
            target.ImageName = source.ImageName;
        }

        if (string.IsNullOrEmpty(target.ArtistUrl))
        {
            target.ArtistUrl = source.ArtistUrl;
        }

        if (target.Akas == null || target.Akas.Count == 0)
        {
            target.Akas = source.Akas;
        }

        if (target.GroupMembers == null || target.GroupMembers.Count == 0)
        {
            target.GroupMembers = source.GroupMembers;
        }

        if (target.MemberOf == null || target.MemberOf.Count == 0)
        {
            target.MemberOf = source.MemberOf;
        }

        if (target.SimilarArtists == null || target.SimilarArtists.Count == 0)
        {
            target.SimilarArtists = source.SimilarArtists;
        }

        if (target.InfluencedBy == null || target.InfluencedBy.Count == 0)
        {
            target.InfluencedBy = source.InfluencedBy;
        }

        if (target.Followers == null || target.Followers.Count == 0)
        {
            target.Followers = source.Followers;
        }

        if (target.SeeAlso == null || target.SeeAlso.Count == 0)
        {
            target.SeeAlso = source.SeeAlso;
        }

        if (target.PerformedSongsBy == null || target.PerformedSongsBy.Count == 0)
        {
            target.PerformedSongsBy = source.PerformedSongsBy;
        }
    }
}
