/*
 * Turns model-requested tag edits into a validated list of real changes. Plan checks the request
 * count and the distinct-track cap, then resolves each field through AiTagFields and validates and
 * normalizes its value. It loads each track once through getTrack and keeps only changes whose
 * normalized value differs from the current one. NeedsAlbums lets the caller decide whether to
 * supply getAlbum.
 */
using System.ComponentModel;
using Helium.Api.Common.Ai.Tools;
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Common.Ai;

/// <summary>One desired tag change, as requested by the model and before any DJ confirmation</summary>
public sealed record AiTagChangeRequest
{
    [Description("Track id from search_tracks / get_track_metadata.")]
    public int TrackId { get; init; }

    [Description("Tag field to change. One of: " + AiTagFields.FieldNameList)]
    public string Field { get; init; } = string.Empty;

    [Description("New value. Empty string clears the field; 0 also clears numeric fields. " +
        "Separate multiple genres with \";\". Rating is the user's own rating in stars (0-5, " +
        "0.5 steps); Temperature is a whole number 1-10 (1 = Ambient ... 10 = Full Party). " +
        "ReleaseType is a name such as Album, SingleMaxi, EP, Compilation, Sampler, Soundtrack or Digital.")]
    public string Value { get; init; } = string.Empty;
}

/// <summary>Turns requested changes into a concrete, validated, de-cluttered change list</summary>
public static class AiTagChangePlanner
{
    public static bool NeedsAlbums(IEnumerable<AiTagChangeRequest> requests)
    {
        return requests.Any(r => r.Field.Trim().Equals("AlbumArtist", StringComparison.OrdinalIgnoreCase) ||
            r.Field.Trim().Equals("ReleaseType", StringComparison.OrdinalIgnoreCase));
    }

    public static IReadOnlyList<AiTagChange> Plan(IReadOnlyList<AiTagChangeRequest> requests,
        Func<int, TrackViewModel?> getTrack, int maxTracks,
        Func<int, AlbumViewModel?>? getAlbum = null)
    {
        if (requests.Count == 0)
        {
            throw new ArgumentException("Supply at least one change.");
        }

        // The cap counts distinct track ids, not requests: five requests on tracks 7, 7, 9, 9, 9
        // count as 2 against maxTracks.
        var distinctTracks = requests.Select(r => r.TrackId).Distinct().Count();
        if (distinctTracks > maxTracks)
        {
            throw new ArgumentException($"At most {maxTracks} tracks per proposal.");
        }

        var tracks = new Dictionary<int, TrackViewModel>();
        // Later requests for the same field overwrite earlier ones
        var byKey = new Dictionary<(int TrackId, string Field), AiTagChange>();

        foreach (var request in requests)
        {
            // Field lookup and validation run before the track is loaded, so a bad field or value
            // fails without a getTrack call.
            var field = AiTagFields.Find(request.Field) ??
                throw new ArgumentException($"Unknown field \"{request.Field}\". Use one of: " +
                    AiTagFields.FieldNameList + ".");

            var newValue = request.Value.Trim();
            var validation = field.Validate(newValue);
            if (validation is not null)
            {
                throw new ArgumentException(validation);
            }

            // Caches tracks so repeated requests for one track call getTrack only once.
            if (!tracks.TryGetValue(request.TrackId, out var track))
            {
                track = getTrack(request.TrackId) ??
                    throw new ArgumentException($"No track with id {request.TrackId}.");
                tracks[request.TrackId] = track;
            }

            // Without getAlbum the source gets a null album.
            var oldValue = field.GetValue(new AiTagSource(track, getAlbum?.Invoke(track.AlbumId)));
            var normalizedNew = field.Normalize(newValue);

            // Removing first lets a later request that restores the current value cancel an
            // earlier change: Rating 4 set to 3, then back to 4, leaves no entry.
            byKey.Remove((track.Id, field.Name));
            // The ordinal comparison means a difference in case alone still counts as a change.
            if (!string.Equals(oldValue, normalizedNew, StringComparison.Ordinal))
            {
                byKey[(track.Id, field.Name)] = new AiTagChange(track.Id, $"{track.Artist} - {track.Name}",
                    field.Name, oldValue, normalizedNew);
            }
        }

        return [..byKey.Values];
    }
}
