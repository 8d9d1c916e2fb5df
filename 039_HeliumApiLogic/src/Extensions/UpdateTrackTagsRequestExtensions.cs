using Helium.Api.Models.Entities.Request;
using ZalreLia;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;

namespace Helium.Api.Logic.Extensions;

/// <summary>
/// The file side of a tag update: which request fields are file tags, and how they are set on a
/// loaded audio file. Rating and temperature live in the database only and are not file tags here.
/// </summary>
public static class UpdateTrackTagsRequestExtensions
{
    /// <summary>
    /// Whether the request sets any field that is written to the file.
    /// </summary>
    public static bool HasAnyTagField(this UpdateTrackTagsRequest request)
    {
        return request.Title != null || request.Artist != null || request.Remix != null || request.Subtitle != null
               || request.Album != null || request.Genre != null || request.Year != null || request.Bpm != null
               || request.TrackNumber != null || request.TotalTracks != null || request.CdNumber != null || request.TotalCds != null
               || request.ReleaseType != null || request.Comment != null || request.AlbumArtist != null || request.Publisher != null
               || request.CatalogNumber != null || request.AlbumSubtitle != null || request.Copyright != null || request.Isrc != null
               || request.PartOfSeries != null || request.InitialKey != null || request.MultipleArtists is { Count: > 0 };
    }

    /// <summary>
    /// Sets every file tag the request carries (a null field is left as it is; an empty string
    /// clears). Track and disc numbers keep the other half of the pair from the file when only one
    /// is given. The year is the release year, as the library reads it back.
    /// </summary>
    public static void MapFromUpdateTagsRequest(this IMAudioFile audioFile, UpdateTrackTagsRequest request)
    {
        if (request.Title != null) audioFile.SetTitle(request.Title);
        if (request.Artist != null) audioFile.SetArtist(request.Artist);
        if (request.Remix != null) audioFile.SetRemix(request.Remix);
        if (request.Subtitle != null) audioFile.SetSubtitle(request.Subtitle);
        if (request.Album != null) audioFile.SetAlbum(request.Album);
        if (request.Genre != null) audioFile.SetGenre(request.Genre);
        if (request.Year != null) audioFile.SetReleaseDate(new ImDate(request.Year.Value));
        if (request.Bpm != null) audioFile.SetBpm(request.Bpm.Value.ToString());
        if (request.TrackNumber != null || request.TotalTracks != null)
        {
            audioFile.SetTrack(ImTrackNumber.Create(request.TrackNumber ?? audioFile.CurrentTrack, request.TotalTracks ?? audioFile.TotalTracks));
        }

        if (request.CdNumber != null || request.TotalCds != null)
        {
            audioFile.SetCD(ImTrackNumber.Create(request.CdNumber ?? audioFile.CurrentCd, request.TotalCds ?? audioFile.TotalCds));
        }

        if (request.ReleaseType != null) audioFile.SetReleaseType((ReleaseTypes)request.ReleaseType.Value);
        if (request.Comment != null) audioFile.SetComment(request.Comment);
        if (request.AlbumArtist != null) audioFile.SetAlbumArtist(request.AlbumArtist);
        if (request.Publisher != null) audioFile.SetPublisher(request.Publisher);
        if (request.CatalogNumber != null) audioFile.SetCatalogNumber(request.CatalogNumber);
        if (request.AlbumSubtitle != null) audioFile.SetAlbumSubtitle(request.AlbumSubtitle);
        if (request.Copyright != null) audioFile.SetCopyright(request.Copyright);
        if (request.Isrc != null) audioFile.SetISRC(request.Isrc);
        if (request.PartOfSeries != null) audioFile.SetPartOfSeries(request.PartOfSeries);
        if (request.InitialKey != null) audioFile.SetInitialKey(request.InitialKey);
        if (request.MultipleArtists is { Count: > 0 } artists)
        {
            // The stored form is "|Artist|command|Artist|...|", as the library scan reads it.
            audioFile.SetMultipleArtists("|" + string.Join("|", artists.SelectMany(a => string.IsNullOrEmpty(a.Command) ? new[] { a.Artist } : new[] { a.Artist, a.Command })) + "|");
        }
    }
}
