/*
 * Forwards script calls to the running program, looking up the player, play queue and businesses
 * through ServiceLocator on every call rather than holding them. Player commands go to BassPlayer
 * and PlayQueueBusiness; settings are read and written on HeliumGlobal by property name through
 * reflection and saved on every write. Tag and file operations load files through AudioFileFactory
 * or hand off to the existing script tasks, and renames suspend and resume the player around the
 * moved file. Each Sync variant blocks the calling thread on its async counterpart with
 * GetAwaiter().GetResult().
 */
using System.Windows.Interop;
using Helium.App.Classes.Scripting.Tasks;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.ScriptTasks;
using NeonScripting.Models;

namespace Helium.App.Classes;

/// <summary>
/// Player, settings, tag and helper calls of the script host: each hands on to the player, the play
/// queue, HeliumGlobal or the script tasks the program already has.
/// </summary>
public partial class NeonRemoteCalls
{
    #region Player

    /// <summary>
    /// An index outside the queue is ignored; the track is force-played as a new file, so no
    /// crossfade or subtrack seek happens.
    /// </summary>
    public void Play(int index)
    {
        var queue = ServiceLocator.Instance.PlayQueueBusiness;
        if (index < 0 || index >= queue.NumberOfTracks)
        {
            return;
        }

        queue.SetActiveIndex(index);
        ServiceLocator.Instance.BassPlayer.PlayTrack(queue.ActiveTrack, true);
    }

    // The player's Pause toggles, so Pause and Resume only call it from the matching state.
    public void Pause()
    {
        // Only a playing player is paused, so a second call does not resume playback.
        var player = ServiceLocator.Instance.BassPlayer;
        if (!player.IsStopped && !player.IsPaused)
        {
            player.Pause();
        }
    }

    public void Resume()
    {
        var player = ServiceLocator.Instance.BassPlayer;
        if (player.IsPaused)
        {
            player.Pause();
        }
    }

    /// <summary>
    /// The queue moves first, then its new active track is played as a next change, which lets the
    /// player crossfade.
    /// </summary>
    public void Next()
    {
        var queue = ServiceLocator.Instance.PlayQueueBusiness;
        if (queue.CanGoNextTrack)
        {
            queue.NextTrack();
            ServiceLocator.Instance.BassPlayer.PlayTrack(queue.ActiveTrack, false, true);
        }
    }

    public void Previous()
    {
        var queue = ServiceLocator.Instance.PlayQueueBusiness;
        if (queue.CanGoPreviousTrack)
        {
            queue.PreviousTrack();
            ServiceLocator.Instance.BassPlayer.PlayTrack(queue.ActiveTrack, false, true);
        }
    }

    public NeonScriptTrack? ActiveTrack => ServiceLocator.Instance.BassPlayer.ActiveTrackAsScriptTrack;

    /// <summary>
    /// Track-relative seconds read without the clamp at 0 that the player's Position applies.
    /// </summary>
    public double CurrentPosition => ServiceLocator.Instance.BassPlayer.PositionAsDouble;

    /// <summary>
    /// newPosition counts from the track's start, subtrack offset included by the player; nothing
    /// happens when no stream is loaded.
    /// </summary>
    public void SetPosition(double newPosition) => ServiceLocator.Instance.BassPlayer.SetPositionAsDouble(newPosition);

    /// <summary>
    /// Materialised into a list, so the result is a snapshot of the queue at call time.
    /// </summary>
    public IEnumerable<NeonScriptTrack> TracksInPlayQueue() =>
        ServiceLocator.Instance.PlayQueueBusiness.GetPlayQueue().Select(t => t.ToScriptTrack()).ToList();

    /// <summary>
    /// Stopped takes precedence; any other state is reported as Paused or Playing.
    /// </summary>
    public NeonPlayerState PlayerState
    {
        get
        {
            var player = ServiceLocator.Instance.BassPlayer;
            if (player.IsStopped)
            {
                return NeonPlayerState.Stopped;
            }

            return player.IsPaused ? NeonPlayerState.Paused : NeonPlayerState.Playing;
        }
    }

    public void Stop() => ServiceLocator.Instance.BassPlayer.Stop();

    /// <summary>
    /// For a subtrack this is the subtrack's own length, not the file's.
    /// </summary>
    public double Duration => ServiceLocator.Instance.BassPlayer.SongLengthDouble;

    public void EnqueueAndPlay(IEnumerable<NeonScriptTrack> tracks) =>
        ServiceLocator.Instance.PlayQueueBusiness.EnqueueAndPlay(_playerToHeliumTracks(tracks));

    public void EnqueueNext(IEnumerable<NeonScriptTrack> tracks) =>
        ServiceLocator.Instance.PlayQueueBusiness.EnqueueNext(_playerToHeliumTracks(tracks));

    public void EnqueueLast(IEnumerable<NeonScriptTrack> tracks) =>
        ServiceLocator.Instance.PlayQueueBusiness.EnqueueLast(_playerToHeliumTracks(tracks));

    public int ActivePlayQueueIndex => ServiceLocator.Instance.PlayQueueBusiness.ActivePlayQueueIndex;

    public bool AutoEnqueueActive => ServiceLocator.Instance.Resolve<Helium.Abstractions.Interfaces.IAutoEnqueueSettings>().IsEnabled;

    /// <summary>
    /// Saved straight away, so the change outlives the session.
    /// </summary>
    public void SetAutoEnqueue(bool active)
    {
        var settings = ServiceLocator.Instance.Resolve<Helium.Abstractions.Interfaces.IAutoEnqueueSettings>();
        settings.IsEnabled = active;
        settings.SaveSettings();
    }

    public bool CrossfadeActive => HeliumGlobal.Instance.UseCrossfade;

    public void SetCrossfade(bool active)
    {
        HeliumGlobal.Instance.UseCrossfade = active;
        HeliumGlobal.SaveSettings();
    }

    /// <summary>
    /// The player clamps the value to 0 to 255.
    /// </summary>
    public int PlayerVolume
    {
        get => ServiceLocator.Instance.BassPlayer.Volume;
        set => ServiceLocator.Instance.BassPlayer.Volume = value;
    }

    /// <summary>
    /// Starts the rating without waiting for it.
    /// </summary>
    [Obsolete("Use async version")]
    public void RateCurrentTrack(int newRating) => _ = RateCurrentTrackAsync(newRating);

    /// <summary>
    /// Nothing happens without a current track; because Stop keeps the current track, a stopped
    /// player still rates the last one played.
    /// </summary>
    public async Task RateCurrentTrackAsync(int newRating)
    {
        var track = ServiceLocator.Instance.BassPlayer.CurrentTrack;
        if (track is not null)
        {
            await ServiceLocator.Instance.TrackViewBusiness.UpdateRatingForTrack(track, newRating);
        }
    }

    /// <summary>
    /// Blocks the calling thread until the rating is stored.
    /// </summary>
    public void RateCurrentTrackSync(int newRating) => RateCurrentTrackAsync(newRating).GetAwaiter().GetResult();

    [Obsolete("Use async version")]
    public void SetCurrentTrackAsFavourite(bool isFavourite) => _ = SetCurrentTrackAsFavouriteAsync(isFavourite);

    public Task SetCurrentTrackAsFavouriteAsync(bool isFavourite) =>
        SetCurrentTrackAsFavouriteTask.SetCurrentTrackAsFavourite(isFavourite);

    public void SetCurrentTrackAsFavouriteSync(bool isFavourite) =>
        SetCurrentTrackAsFavouriteAsync(isFavourite).GetAwaiter().GetResult();

    public bool CanPlayPrevious => ServiceLocator.Instance.PlayQueueBusiness.CanGoPreviousTrack;

    public bool CanPlayNext => ServiceLocator.Instance.PlayQueueBusiness.CanGoNextTrack;

    public void SetPlayerVolume(int newVolume) => PlayerVolume = newVolume;

    // Script tracks name library tracks by DetailId; ones not in the library are read from their file.
    private static List<Models.Types.HeliumTrack> _playerToHeliumTracks(IEnumerable<NeonScriptTrack> tracks) =>
        tracks.Select(t => ServiceLocator.Instance.TrackViewBusiness.FromCacheById(t.DetailId)
                           ?? NeonScriptTrackToHeliumTrackConverter.FromScriptTrack(t)).ToList();

    #endregion Player

    #region Application Settings

    public bool UsingLightTheme => HeliumGlobal.Instance.UseLightTheme;

    public int DownsizeRating(int rating) => TalrofenHelpers.DownsizeRating(rating);

    public int UpsizeRating(int rating) => TalrofenHelpers.UpsizeRating(rating);

    // A key is the name of a HeliumGlobal setting; a set value is saved at once.
    public bool GetBooleanValue(string key) => (bool)_playerSetting(key).GetValue(HeliumGlobal.Instance);

    /// <summary>
    /// A wrong key throws ArgumentException from _playerSetting before anything is saved.
    /// </summary>
    public void SetBooleanValue(string key, bool value) => _playerSaveSetting(key, value);

    /// <summary>
    /// Unboxing throws InvalidCastException when the named property is not an int.
    /// </summary>
    public int GetIntValue(string key) => (int)_playerSetting(key).GetValue(HeliumGlobal.Instance);

    public void SetIntValue(string key, int value) => _playerSaveSetting(key, value);

    public string GetStringValue(string key) => (string)_playerSetting(key).GetValue(HeliumGlobal.Instance);

    public void SetStringValue(string key, string value) => _playerSaveSetting(key, value);

    public bool ShuffleActive => HeliumGlobal.Instance.ShufflePlayQueue;

    /// <summary>
    /// GetProperty matches public properties by exact, case-sensitive name; an unknown key throws
    /// ArgumentException.
    /// </summary>
    private static System.Reflection.PropertyInfo _playerSetting(string key) =>
        typeof(HeliumGlobal).GetProperty(key) ?? throw new ArgumentException("Unknown setting: " + key, nameof(key));

    private static void _playerSaveSetting(string key, object value)
    {
        // SetValue throws when the value's type does not fit the property; each successful set
        // saves all settings at once.
        _playerSetting(key).SetValue(HeliumGlobal.Instance, value);
        HeliumGlobal.SaveSettings();
    }

    #endregion Application Settings

    #region Audio Encoding

    public string TagToFilename(NeonScriptTrack track, string template) => TagToStringTask.TagToFilename(track, template);

    public string TagToString(NeonScriptTrack track, string template) => TagToStringTask.TagToString(track, template);

    /// <summary>
    /// Wraps the single paths in one-element collections for the batch task.
    /// </summary>
    public Task UpdateFiletypeAsync(string sourceFile, string newFile) =>
        UpdateFileTypeTask.UpdateFiletypeAsync([sourceFile], [newFile]);

    public Task UpdateFiletypeAsync(IEnumerable<string> sourceFile, IEnumerable<string> newFile) =>
        UpdateFileTypeTask.UpdateFiletypeAsync(sourceFile, newFile);

    public void UpdateFiletypeSync(IEnumerable<string> sourceFile, IEnumerable<string> newFile) =>
        UpdateFiletypeAsync(sourceFile, newFile).GetAwaiter().GetResult();

    public void UpdateFiletypeSync(string sourceFile, string newFile) =>
        UpdateFiletypeAsync(sourceFile, newFile).GetAwaiter().GetResult();

    public void FilenameToTag(IEnumerable<NeonScriptTrack> tracks, string template) =>
        FilenameToTagTask.FilenameToTag(tracks, template);

    // The two sequences are paired by position; each file is moved and the library, cache and play
    // queue follow it, with the player paused and resumed around a playing file.
    public void RenameFiles(IEnumerable<NeonScriptTrack> tracks, IEnumerable<string> newFilenames)
    {
        var player = ServiceLocator.Instance.BassPlayer;
        // Zip pairs by position and stops at the shorter sequence; each new name is combined with
        // the track's own folder, e.g. Path "Music/A" and "02.flac" give "Music/A/02.flac".
        var renamed = tracks.Zip(newFilenames, (t, n) => new Helium.Abstractions.Types.RenamedFile
            { Id = t.DetailId, SourceFilename = t.FullFilename, Filename = Path.Combine(t.Path, n) }).ToList();
        foreach (var file in renamed)
        {
            // A playing source file is released before it is moved.
            player.PauseIfCurrentlyPlaying(file.SourceFilename);
            // File.Move throws when the target exists; an exception here leaves the earlier files
            // moved and the library rename below not run.
            File.Move(file.SourceFilename, file.Filename);
            ServiceLocator.Instance.PlayQueueBusiness.UpdateFilename(file.SourceFilename, file.Filename);
            ServiceLocator.Instance.TrackViewBusiness.UpdateFilenameInCache(file.Id, file.Filename);
        }

        // The library records are renamed in one call after every file has moved, and playback
        // resumes only once at the end.
        ServiceLocator.Instance.Resolve<Helium.Business.Interfaces.IRenameFilesBusiness>().RenameFiles(renamed);
        player.ResumeFileWithNewName();
    }

    public void RenameFile(NeonScriptTrack track, string newFilename) => RenameFiles([track], [newFilename]);

    public void GetMCLIPL(string filename, out string MCL, out string IPL)
    {
        // A fresh audio file instance is loaded for each call.
        var audioFile = AudioFileFactory.GetInstance();
        audioFile.LoadFile(filename);
        MCL = audioFile.MusicianCreditsList;
        IPL = audioFile.InvolvedPeoples;
    }

    // Written the way SaveTagsTask writes tags: the caches go to temporary files that WriteTagsToFile reads.
    public void SetMCLIPL(string filename, string MCL, string IPL)
    {
        var audioFile = AudioFileFactory.GetInstance();
        audioFile.LoadFile(filename);
        audioFile.SetMusicianCreditsList(MCL);
        audioFile.SetInvolvedPeoples(IPL);
        // The temp path and file name are joined with no separator added, so "track01.flac" gives
        // TempPath + "track01" and the extensions below.
        var temp = HeliumGlobal.Instance.TempPath + Path.GetFileNameWithoutExtension(filename);
        audioFile.SaveId3V2CacheAsFile(temp + ".id32", false);
        audioFile.SaveId3V1CacheAsFile(temp + ".id31", true);
        audioFile.WriteTagsToFile(filename, temp + ".id32", temp + ".id31", string.Empty, false);
    }

    // Each text field gets the capitalization set for its tag editor field (Word when none is set).
    public void CapitalizeAllFields(NeonScriptTrack track)
    {
        // Each field is processed on its own with that field's setting; the track object is
        // changed in place and nothing is saved here.
        track.Artist = _playerCapitalize(track.Artist, "TE_ARTIST");
        track.AlbumArtist = _playerCapitalize(track.AlbumArtist, "TE_ALBUMARTIST");
        track.Title = _playerCapitalize(track.Title, "TE_TITLE");
        track.Subtitle = _playerCapitalize(track.Subtitle, "TE_SUBTITLE");
        track.Remix = _playerCapitalize(track.Remix, "TE_REMIX");
        track.Album = _playerCapitalize(track.Album, "TE_ALBUM");
        track.AlbumSubtitle = _playerCapitalize(track.AlbumSubtitle, "TE_ALBUMSUBTITLE");
        track.Composer = _playerCapitalize(track.Composer, "TE_COMPOSER");
        track.Genre = _playerCapitalize(track.Genre, "TE_GENRE");
    }

    private static string _playerCapitalize(string text, string field) =>
        ServiceLocator.Instance.WordReplacerCapitalizer.Process(text,
            Helium.App.Helpers.CapitalizationFieldSettings.Instance.GetCapitalizationType(field));

    // Type, bitrate, sample rate, VBR and duration are read again from each file into its library record,
    // as UpdateFileTypeTask does for a converted file, and the affected albums are recached.
    public void UpdateAudioMetadata(IEnumerable<NeonScriptTrack> tracks)
    {
        // Files are processed one at a time, each update awaited synchronously before the next.
        var tvb = ServiceLocator.Instance.TrackViewBusiness;
        foreach (var track in tracks)
        {
            var audioFile = AudioFileFactory.GetInstance();
            audioFile.LoadFile(track.FullFilename);
            var properties = audioFile.GetAudioProperties;
            // VBR is stored as 1 or 0, and the subtracks flag is true when the file's subtracks
            // string is non-empty.
            tvb.UpdateFilenameAndTypeByIdAsync(track.DetailId, track.FullFilename, (byte)audioFile.ActiveFileType,
                properties.Bitrate, properties.SampleRate, properties.IsVbr ? 1 : 0,
                !string.IsNullOrEmpty(audioFile.Subtracks), properties.Duration).GetAwaiter().GetResult();
        }

        // tracks is enumerated a second time here, and each album is recached once however many of
        // its tracks changed.
        var albumIds = tracks.Select(t => t.AlbumId).Distinct().ToList();
        ServiceLocator.Instance.AlbumViewBusiness.RecacheAlbumsAsync(albumIds).GetAwaiter().GetResult();
    }

    // The first picture embedded in the album's files is saved as folder.jpg, as the album page's
    // "load album picture from tags" does; an existing folder.jpg is kept unless overwrite is set.
    public void SaveTagPictureToAlbumFolder(NeonScriptAlbum album, bool overwrite)
    {
        var target = Path.Combine(album.AlbumPath, "folder.jpg");
        // Returns silently when the album folder does not exist, or when folder.jpg exists and
        // overwrite is false.
        if (!Directory.Exists(album.AlbumPath) || (File.Exists(target) && !overwrite)) return;
        GeneralAppHelpers.SaveFirstTagPictureToAlbumFolder(album.AlbumId, album.AlbumPath);
    }

    /// <summary>
    /// Built from the file's tags alone, without a library lookup.
    /// </summary>
    public NeonScriptTrack TrackFromFilename(string filename)
    {
        var audioFile = AudioFileFactory.GetInstance();
        audioFile.LoadFile(filename);
        return audioFile.ToHeliumTrack(false).ToScriptTrack();
    }

    public void SaveTags(NeonScriptTrack track) => SaveTagsTask.SaveTags(track);

    public Task CommitAllChanges(IEnumerable<NeonScriptTrack> tracks) => CommitAllChangesTask.CommitAllChanges(tracks);

    public void CommitAllChangesSync(IEnumerable<NeonScriptTrack> tracks) => CommitAllChanges(tracks).GetAwaiter().GetResult();

    /// <summary>
    /// Null when the id is not in the track cache.
    /// </summary>
    public NeonScriptTrack? TrackById(int detailId) =>
        ServiceLocator.Instance.TrackViewBusiness.FromCacheById(detailId)?.ToScriptTrack();

    #endregion Audio Encoding

    #region Helpers

    /// <summary>
    /// The main window's handle is read through _onUi.
    /// </summary>
    public IntPtr WindowHandle => _onUi(() => new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle);

    // The visualisation is the shader page, which draws in the window that shows it: its handle is that window's,
    // zero while no window shows it.
    public IntPtr VisualizationHandle => _onUi(() => System.Windows.Application.Current.Windows.Cast<System.Windows.Window>()
        .SelectMany(VisualTreeHelpers.FindVisualChildren<Helium.App.UserControls.ShaderUserControl>)
        .Select(page => (System.Windows.PresentationSource.FromVisual(page) as HwndSource)?.Handle ?? IntPtr.Zero)
        .FirstOrDefault(handle => handle != IntPtr.Zero));

    #endregion Helpers

    #region Async

    /// <summary>
    /// Completes after the given milliseconds; AsyncWrapper blocks the calling thread for that
    /// long.
    /// </summary>
    public Task AsyncTest(int milliseconds) => Task.Delay(milliseconds);

    public void AsyncWrapper(int milliseconds) => AsyncTest(milliseconds).GetAwaiter().GetResult();

    #endregion Async
}
