/*
 * Defines the payload classes passed through the application's event aggregator. Each one derives
 * from an empty BaseEvent and carries only the values its subscribers need, such as a detail,
 * album or playlist id, a lyrics text or a flag. The classes hold no logic: publishers fill the
 * settable properties before publishing, and subscribers read them.
 */
using System;
using Helium.App.Helpers;
using Helium.Abstractions.Interfaces;
using Microsoft.Win32;

namespace Helium.App.Infrastructure.Events;

/// <summary>
/// Empty common base type shared by every event class in this file.
/// </summary>
public class BaseEvent
{
}

public class VersionCheckedEvent : BaseEvent
{
    /// <summary>
    /// UpdateCheckListener reads HasUpdate, VersionDisplay and DownloadUrl from this to update its
    /// flag button.
    /// </summary>
    public UpdateInformation UpdateInformation { get; set; }

    /// <summary>
    /// When true and there is no update, UpdateCheckListener shows no "no updates" message box. It
    /// has no effect when an update exists.
    /// </summary>
    public bool SkipUpdateMessage { get; set; }
}

public class PlayerVolumeChangedEvent : BaseEvent
{
    /// <summary>
    /// Stored as a byte, so the only range it can carry is 0 to 255.
    /// </summary>
    public byte Volume { get; set; }
    public EventInitiator Initiator { get; set; }
}

public class FileBackgroundTaggedEvent : BaseEvent
{
    public string Filename { get; set; }
}

public class BpmUpdatedEvent : BaseEvent
{
    public int DetailId { get; set; }
}

public class TemperatureUpdatedEvent : BaseEvent
{
    public int DetailId { get; set; }
}

public class InitialKeyUpdatedEvent : BaseEvent
{
    public int DetailId { get; set; }
}

public class DefaultPlaylistChangedEvent : BaseEvent
{
    public int PlaylistId { get; set; }
    
    public string PlaylistName { get; set; }
}

public class ActionExecutedEvent : BaseEvent
{
    /// <summary>
    /// Init-only, so it can be set only in an object initializer when the event is created.
    /// </summary>
    public bool Success { get; init; }
}

public class PlayedThisDayEvent : BaseEvent
{
    /// <summary>
    /// Nullable, so subscribers must handle a missing timestamp.
    /// </summary>
    public DateTime? Timestamp { get; set; }
}

public class DatabaseUpdatedEvent : BaseEvent
{
}

public class UpdatePlaycounterOnTagsEvent : BaseEvent
{
    public int DetailId { get; set; }
    public int PlaycounterValue { get; set; }
}

public class PlaycounterUpdatedEvent : BaseEvent
{
    public int DetailId { get; set; }
    public int PlaycounterValue { get; set; }
    public DateTime Timestamp { get; set; }
}

public class ScriptExecutedEvent : BaseEvent
{
}

public class DropOperationCompletedEvent : BaseEvent
{
    public string Tag { get; set; }    
}

public class AlbumTracksRatedEvent: BaseEvent
{
    public int AlbumId { get; set; }
    public int NewRating { get; set; }
}

public class FilesAddedEvent : BaseEvent
{
    public bool SkipNotification { get; set; }
}

public class QuickTagEditorChangedEvent : BaseEvent
{
}

public class QuickTagEditorResizedEvent : BaseEvent
{
    public int NewWidth { get; set; }
    
}

public class QuickTagEditorTemplateChangedEvent : BaseEvent
{
}

public class MultipleArtistsEditedEvent : BaseEvent
{
}

public class AlbumViewOptionsChangedEvent : BaseEvent
{
}

public class ArtistViewOptionsChangedEvent : BaseEvent
{
}

public class FetchLyricsEvent : BaseEvent
{

}

public class UpdateTimecodedLyricsEvent : BaseEvent
{
    public string Lyrics { get; set; }
}

public class UpdateTimecodedLyricsFromLrcFileEvent : BaseEvent
{
    public string Filename { get; set; }
}

public class LyricsDownloadedEvent : BaseEvent
{
    public string Lyrics { get; set; }
    public bool IsTimecoded { get; set; }
}

public class UnsyncedLyricsUpdateEvent : BaseEvent
{
    public string Lyrics { get; set; }
}

public class UpdateSyncedLyricsEvent : BaseEvent
{
    public double Position { get; set; }
}

public class ClearLyricsEvent: BaseEvent
{

}

public class UpdateLyricsRightSidebarButtonsEvent : BaseEvent
{

}

public class ReleaseTypeChangedEvent: BaseEvent
{
    public ZalreLia.Abstractions.Types.ReleaseTypes NewReleaseType { get; set; }
    public int AlbumId { get; set; }
}
