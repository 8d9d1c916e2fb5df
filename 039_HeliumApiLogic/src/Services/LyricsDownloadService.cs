/*
 * Fetches lyrics for a track from LrcLib only when none are stored yet, saves them, then tells
 * listeners they arrived. Missing input, no response, empty lyrics or any exception end the call
 * quietly, and exceptions are logged as a warning.
 */
using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;
using Helium.Downloading.LrcLib;

namespace Helium.Api.Logic.Services;

public class LyricsDownloadService : ILyricsDownloadService
{
    private readonly ITrackDataAccess _trackDataAccess;
    private readonly ILyricsNotifier _lyricsNotifier;
    private readonly IImLog _log;

    public LyricsDownloadService(ITrackDataAccess trackDataAccess, ILyricsNotifier lyricsNotifier, IImLog log)
    {
        _trackDataAccess = trackDataAccess;
        _lyricsNotifier = lyricsNotifier;
        _log = log;
    }

    public async Task DownloadIfNeededAsync(int detailId, string artist, string albumName, string title, int songLengthSeconds)
    {
        try
        {
            // Stored non-empty lyrics end the call, so existing text is never replaced and LrcLib
            // is not queried again.
            if (!string.IsNullOrEmpty(_trackDataAccess.GetLyrics(detailId)))
                return;

            if (string.IsNullOrWhiteSpace(artist) || string.IsNullOrWhiteSpace(title))
                return;

            var request = new LrcLibRequest(artist, albumName, title, songLengthSeconds);
            var response = await LrcLibService.FetchLyrics(request, false);

            if (response == null)
                return;

            // Synced lyrics win when non-empty; otherwise the plain lyrics are used, which may be
            // empty too.
            var lyrics = string.IsNullOrEmpty(response.SyncedLyrics)
                ? response.PlainLyrics
                : response.SyncedLyrics;

            if (string.IsNullOrEmpty(lyrics))
                return;

            _trackDataAccess.UpdateLyrics(detailId, lyrics);
            // The notification follows the save, so a listener reacting to it can already read the
            // stored lyrics.
            await _lyricsNotifier.NotifyLyricsDownloadedAsync(detailId);
        }
        catch (Exception ex)
        {
            _log.Warning($"LyricsDownloadService.DownloadIfNeededAsync failed for detailId={detailId}: {ex.Message}");
        }
    }
}
