/*
 * Shows lyrics for the playing track by choosing among lyrics stored for the track, a matching LRC
 * file next to the audio file, and a download from LrcLib. UpdateLyricsForCurrentFile loads stored
 * lyrics and hands them to InternalSetData on the UI thread. When nothing is found and
 * auto-download is on, InternalSetData publishes FetchLyricsEvent, and the constructor's
 * subscription routes it to OnFetchLyrics. OnFetchLyrics saves what it downloads and may queue a
 * tag write. HasSyncedLyrics, shared by these paths, decides whether UpdateLyricsTime forwards
 * playback positions.
 */
using Helium.Abstractions.Interfaces;
using Helium.App.Classes;
using Helium.App.Classes.BassHelpers;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.Business;
using Helium.Business.Interfaces;
using Helium.Core.Utils;
using Helium.Downloading.LrcLib;
using ZalreLia;
using System;
using System.Linq;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Helium.App.ViewModels;

public class CurrentLyricsViewModel : ICurrentLyricsViewModel
{
    /// <summary>
    /// Services come from the global ServiceLocator, so it must be set up before construction; each
    /// instance adds its own FetchLyricsEvent subscription.
    /// </summary>
    public CurrentLyricsViewModel()
    {
        EventAggregator = ServiceLocator.Instance.EventAggregator;
        Log = ServiceLocator.Instance.Log;
        FromGenerator = ServiceLocator.Instance.Resolve<IFromGenerator>();
        BassPlayer = ServiceLocator.Instance.BassPlayer;
        ConnectionProps = ServiceLocator.Instance.Resolve<IConnectionProps>();
        TrackViewBusiness = ServiceLocator.Instance.TrackViewBusiness;
        PendingJobQueue = ServiceLocator.Instance.PendingJobQueue;
        
        EventAggregator.SubscribeAsync<FetchLyricsEvent>(OnFetchLyrics);
    }

    private IEventAggregator EventAggregator { get; }
    private IImLog Log { get; }
    private IFromGenerator FromGenerator { get; }
    private IBassPlayer BassPlayer { get; }
    private IConnectionProps ConnectionProps { get; }
    private ITrackViewBusiness TrackViewBusiness { get; }
    private Helium.App.Models.Interfaces.IPendingJobQueue PendingJobQueue { get; }

    public async Task UpdateLyricsForCurrentFile()
    {
        string lyrics;
        GeneralBusiness gen = GeneralBusiness.GeneralBusinessFactory(ConnectionProps, Log, FromGenerator);
        try
        {
            // Any failure here leaves lyrics empty, so InternalSetData goes on to the LRC-file
            // lookup and possible auto-download.
            lyrics = await gen.LyricsForTrackEx(BassPlayer.CurrentTrackId);
        }
        catch (Exception e)
        {
            Log.Warning($"UpdateLyricsForCurrentFile cannot fetch lyrics: {e.Message}");
            lyrics = string.Empty;
        }
        
        // Invoke UI updates on the UI thread
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            InternalSetData(lyrics);
        });
    }

    public void MusicStopped()
    {
        Lyrics = string.Empty;
        HasSyncedLyrics = false;
        EventAggregator.Publish(new ClearLyricsEvent());
    }

    private void InternalSetData(string data)
    {
        // HasSyncedLyrics is reset first so a previous track's synced state never carries over.
        Lyrics = data;

        HasSyncedLyrics = false;

        // True when data has text, despite its name.
        bool lyricsEmpty = !string.IsNullOrEmpty(data);
        if (lyricsEmpty && LrcDetector.IsLrc(data))
        {
            EventAggregator.Publish(new UpdateTimecodedLyricsEvent { Lyrics = data });
            HasSyncedLyrics = true;
            return;
        }

        // With no current track or filename, the LRC-file lookup is skipped.
        string filenameToSearchForLyrics = BassPlayer.CurrentTrack?.FullFilename;
        string matchedFilename = string.IsNullOrEmpty(filenameToSearchForLyrics)
            ? string.Empty
            : LrcFileMatcher.GetMatchedFilename(filenameToSearchForLyrics);
        
        if (!string.IsNullOrEmpty(matchedFilename))
        {
            EventAggregator.Publish(new UpdateTimecodedLyricsFromLrcFileEvent { Filename = matchedFilename });
            HasSyncedLyrics = true;
        }

        // Plain stored lyrics are announced and returned before auto-download, so downloading only
        // happens when no lyrics were stored.
        if (lyricsEmpty)
        {
            bool response = LrcDetector.IsLrc(data);
            EventAggregator.Publish(new LyricsDownloadedEvent() { Lyrics = data, IsTimecoded = response });
            return;
        }

        if (!HasSyncedLyrics && HeliumGlobal.Instance.AutoDownloadLyrics)
        {
            // Not awaited; the handler runs OnFetchLyrics independently of this UI-thread call.
            EventAggregator.PublishAsync(new FetchLyricsEvent());
        }
    }

    /// <summary>
    /// Fetch lyrics from LrcLib, based on current artist & title
    /// </summary>
    private async Task OnFetchLyrics(FetchLyricsEvent data)
    {
        // Track and filename are captured before any await, so results and tag writes target the
        // track that was playing at request time.
        var track = BassPlayer.CurrentTrack;
        string playingFilename = BassPlayer.PlayingFilename;
        if (track == null)
        {
            return;
        }
        
        (string, bool)? result;
        
        try
        {
            result = await DownloadLyrics(track);
        }
        catch (FileLoadException e)
        {
            Log.Warning($"OnFetchLyrics cannot load lyrics downloader: {e.Message}");
            return;
        }

        // With a null result the previous Lyrics and HasSyncedLyrics are still published below, so
        // listeners always get a LyricsDownloadedEvent.
        if (result != null)
        {
            var (lyrics, isSynced) = result.Value;
            Lyrics = lyrics;
            HasSyncedLyrics = isSynced;

            await TrackViewBusiness.UpdateLyricsAsync(track.DetailId, lyrics);

            // Update tags with downloaded lyrics when enabled and when existing file doesn't already have lyrics
            if (HeliumGlobal.Instance.ApplyDownloadedLyricsToTags && !FileHasLyrics(playingFilename))
            {
                PendingJobQueue.EnqueueJobItemString(
                    Helium.App.Models.Interfaces.PendingJobTypes.JobUpdateLyrics,
                    track,
                    lyrics,
                    playingFilename);
            }
        }

        await EventAggregator.PublishAsync(new LyricsDownloadedEvent() { IsTimecoded = HasSyncedLyrics, Lyrics = Lyrics });
        
        await EventAggregator.PublishAsync(new UpdateLyricsRightSidebarButtonsEvent());
    }

    /// <summary>
    /// Kept as a separate method so that a failure to load the downloader assembly occurs when this
    /// method is compiled, which happens inside the caller's try.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static async Task<(string Lyrics, bool IsSynced)?> DownloadLyrics(HeliumTrack track)
    {
        var lyricsRequest = new LrcLibRequest(track.Artist, track.Album, track.Title, track.Songlength);

        LrcLibResponse lyricsResponse = await LrcLibService.FetchLyrics(lyricsRequest, HeliumGlobal.Instance.DownloadLyricsExactMatching);

        if (lyricsResponse == null)
        {
            // Null means no match, which OnFetchLyrics treats as nothing to save.
            return (null);
        }

        // Prefer synced lyrics when available
        bool hasSynced = !string.IsNullOrEmpty(lyricsResponse.SyncedLyrics);
        // If both fields are empty, the plain field is returned with IsSynced false.
        string lyrics = hasSynced ? lyricsResponse.SyncedLyrics : lyricsResponse.PlainLyrics;

        return (lyrics, hasSynced);
    }
    
    public void UpdateLyricsTime(double position)
    {
        if (HasSyncedLyrics)
        {
            EventAggregator.Publish(new UpdateSyncedLyricsEvent {Position = position});
        }
    }

    /// <summary>
    /// Any read error counts as no lyrics, which allows the tag write to be queued.
    /// </summary>
    private bool FileHasLyrics(string filename)
    {
        try
        {
            IMAudioFile fileRef = AudioFileFactory.GetInstance();
            fileRef.LoadFile(filename);
            return !string.IsNullOrEmpty(fileRef.Lyrics);
        }
        catch (Exception e)
        {
            Log.Warning($"Error in FileHasLyrics: {e.Message}");
            return false;
        }
    }

    public bool HasSyncedLyrics { get; set; }

    public string Lyrics { get; set; }
}
