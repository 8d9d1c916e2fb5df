/*
 * Builds the relative LRCLIB API paths, with form-encoded query strings, for a lyrics request.
 */
using System.Net.Http;

namespace Helium.Downloading.LrcLib;

public static class LrcLibUrlHelper
{
    /// <summary>
    /// The exact lookup sends artist, track, album and duration.
    /// </summary>
    public static async Task<string> ToApiGetUrlAsync(LrcLibRequest req)
    {
        Dictionary<string, string> fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["artist_name"] = req.ArtistName,
            ["track_name"] = req.TrackName,
            ["album_name"] = req.AlbumName,
            ["duration"] = req.Duration.ToString()
        };

        using FormUrlEncodedContent content = new FormUrlEncodedContent(fields);
        string encoded = await content.ReadAsStringAsync();
        return $"/api/get?{encoded}";
    }

    /// <summary>
    /// Search sends only the artist and track names. Form encoding turns spaces into '+', so
    /// ArtistName "A B" and TrackName "C" give "/api/search?artist_name=A+B&amp;track_name=C".
    /// </summary>
    public static async Task<string> ToApiSearchUrlAsync(LrcLibRequest req)
    {
        Dictionary<string, string> fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["artist_name"] = req.ArtistName,
            ["track_name"] = req.TrackName
        };

        using FormUrlEncodedContent content = new FormUrlEncodedContent(fields);
        string encoded = await content.ReadAsStringAsync();
        return $"/api/search?{encoded}";
    }
}
