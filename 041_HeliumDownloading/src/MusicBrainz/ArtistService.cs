/*
 * Builds an artist profile from a MusicBrainz lookup and, when the artist has a Discogs link,
 * completes it with data fetched from Discogs. GetArtist fills the profile from MusicBrainz first.
 * DownloadFromDiscogs then passes the rewritten link to the Discogs artist service, and MergeData
 * copies Discogs values only into fields that are still empty. The one exception is the biography,
 * where the longer text wins.
 */
using BrateRix.Abstractions.Entities;
using MetaBrainz.MusicBrainz;
using MetaBrainz.MusicBrainz.Interfaces.Entities;

namespace Helium.Downloading.MusicBrainz;

public class ArtistService
{
    public async Task<PluginArtist> GetArtist(string artistId)
    {
        PluginArtist result = new PluginArtist();

        Query query = new Query(appName: "helium", appVersion: "1.0");
        // Guid.Parse throws for an id that is not a valid GUID. URL relationships are requested so
        // the Discogs link can be found below.
        IArtist? artist = await query.LookupArtistAsync(Guid.Parse(artistId), Include.Aliases | Include.UrlRelationships);
        if (artist == null)
        {
            // A null lookup result gives an empty profile instead of null.
            return result;
        }

        result.Name = artist.Name;
        // The disambiguation note stands in for the biography and may be replaced by a longer
        // Discogs text in MergeData.
        result.Biography = artist.Disambiguation;

        if (artist.Area != null)
        {
            result.Country = artist.Area.Name;
        }

        if (artist.LifeSpan != null)
        {
            // A missing begin or end date becomes 0, which MergeData treats as unset.
            result.Formed = artist.LifeSpan.Begin != null ? artist.LifeSpan.Begin.Year.Value : 0;
            result.Disbanded = artist.LifeSpan.End != null ? artist.LifeSpan.End.Year.Value : 0;
        }

        result.IsGroup = artist.Type != null && artist.Type.Equals("group", StringComparison.CurrentCultureIgnoreCase);

        if (artist.Relationships != null)
        {
            // Only the first relationship whose type is discogs, ignoring case, is used.
            var discogsRelationship = artist.Relationships.FirstOrDefault(x => x.Type.Equals("discogs", StringComparison.CurrentCultureIgnoreCase));
            if (discogsRelationship != null)
            {
                // The web artist path is swapped for the API artists path, so the Discogs service
                // fetches the same artist as data.
                result.DiscogsUrl = $"{discogsRelationship.Url}".Replace("https://www.discogs.com/artist/", "https://api.discogs.com/artists/");
                PluginArtist discogsInfo = await DownloadFromDiscogs(result.DiscogsUrl);
                MergeData(result, discogsInfo);
            }
        }
        
        return result;
    }

    private async Task<PluginArtist> DownloadFromDiscogs(string url)
    {
        PluginArtist result = new PluginArtist();

        Downloading.Discogs.ArtistService artistService = new Discogs.ArtistService();

        return await artistService.GetArtistInformationFromURL(url);
    }

    /// <summary>
    /// Fills the gaps in target from source, in place, and target values win except for the
    /// biography. Years of 0 or less count as unset. A null or empty collection is replaced by
    /// source's collection reference.
    /// </summary>
    private void MergeData(PluginArtist target, PluginArtist source)
    {
        if (String.IsNullOrEmpty(target.Name))
        {
            target.Name = source.Name;
        }
        
        if (String.IsNullOrEmpty( target.BornName ))
        {
            target.BornName = source.BornName;
        }

        if (String.IsNullOrEmpty( target.Biography ))
        {
            target.Biography = source.Biography;
        }

        // When both biographies are present, the longer one is kept: a 40-character disambiguation
        // gives way to a 300-character Discogs text, and equal lengths keep target's text.
        if (!String.IsNullOrEmpty(source.Biography) && !String.IsNullOrEmpty( target.Biography ))
        {
            int len = source.Biography.Length;
            if (target.Biography.Length < len)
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

        if (String.IsNullOrEmpty(target.Country))
        {
            target.Country = source.Country;
        }

        if (String.IsNullOrEmpty(target.ImageName))
        {
            target.ImageName = source.ImageName;
        }

        if (String.IsNullOrEmpty(target.ArtistUrl))
        {
            target.ArtistUrl = source.ArtistUrl;
        }

        if (target.Akas == null || target.Akas.Count() == 0)
        {
            target.Akas = source.Akas;
        }

        if (target.GroupMembers == null || target.GroupMembers.Count() == 0)
        {
            target.GroupMembers = source.GroupMembers;
        }

        if (target.MemberOf == null || target.MemberOf.Count() == 0)
        {
            target.MemberOf = source.MemberOf;
        }

        if (target.SimilarArtists == null || target.SimilarArtists.Count() == 0)
        {
            target.SimilarArtists = source.SimilarArtists;
        }

        if (target.InfluencedBy == null || target.InfluencedBy.Count() == 0)
        {
            target.InfluencedBy = source.InfluencedBy;
        }

        if (target.Followers == null || target.Followers.Count() == 0)
        {
            target.Followers = source.Followers;
        }

        if (target.SeeAlso == null || target.SeeAlso.Count() == 0)
        {
            target.SeeAlso = source.SeeAlso;
        }

        if (target.PerformedSongsBy == null || target.PerformedSongsBy.Count() == 0)
        {
            target.PerformedSongsBy = source.PerformedSongsBy;
        }
    }
}
