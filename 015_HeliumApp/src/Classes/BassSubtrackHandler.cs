using Helium.App.Dal.Interfaces;
using Helium.App.Models.Types;

namespace Helium.App.Classes;

/// <summary>
/// Keeps the subtracks of the file the player has loaded (a single file with several tracks, e.g. a cue-split
/// album), gives each one's offsets in the file, and holds a change that waits for the running subtrack's end.
/// </summary>
public class BassSubtrackHandler : IBassSubtrackHandler
{
	private readonly IAlbumViewDal _albumViewDal;
	private int _loadedParentId;

	public BassSubtrackHandler(IAlbumViewDal albumViewDal)
	{
		_albumViewDal = albumViewDal;
	}

	public List<HeliumTrack> Subtracks { get; private set; } = new();

	public int OldSubtrackNumber { get; private set; }

	public bool HasQueuedChange => QueuedTrack != null;

	public HeliumTrack? QueuedTrack { get; private set; }

	public bool QueuedChangePosition { get; private set; }

	public void Reset()
	{
		Subtracks = new List<HeliumTrack>();
		_loadedParentId = 0;
		OldSubtrackNumber = 0;
		ClearQueuedChange();
	}

	public async Task LoadSubtracksIfNeededAsync(HeliumTrack track)
	{
		if (track == null || track.ParentDetailId <= 0 || track.ParentDetailId == _loadedParentId)
			return;

		Subtracks = (await _albumViewDal.GetSubtracksForFileAsync(track.ParentDetailId)).OrderBy(x => x.SongOffset).ToList();
		_loadedParentId = track.ParentDetailId;
	}

	public SubtrackSyncData GetSyncDataForTrack(HeliumTrack track)
	{
		// A subtrack ends where the next one in the file starts; the last one ends with the file.
		HeliumTrack? next = Subtracks.FirstOrDefault(x => x.SongOffset > track.SongOffset);
		return new SubtrackSyncData
		{
			TrackNumber = track.CurrentTrack,
			StartOffset = track.SongOffset,
			EndOffset = next?.SongOffset ?? 0
		};
	}

	public void UpdateSubtrackNumber(int trackNumber)
	{
		OldSubtrackNumber = trackNumber;
	}

	public SubtrackChangeResult EvaluateSubtrackChange(HeliumTrack newTrack, HeliumTrack currentTrack, bool isCurrentlySubtrack,
		bool isStreamLoaded, bool viaNextPrev)
	{
		if (!isCurrentlySubtrack || !isStreamLoaded || currentTrack == null || newTrack.ParentDetailId <= 0 ||
			newTrack.ParentDetailId != currentTrack.ParentDetailId)
			return SubtrackChangeResult.LoadNewFile;

		return SubtrackChangeResult.SeekWithinFile;
	}

	public void QueueSubtrackChange(HeliumTrack track, bool changePosition)
	{
		QueuedTrack = track;
		QueuedChangePosition = changePosition;
	}

	public void ClearQueuedChange()
	{
		QueuedTrack = null;
		QueuedChangePosition = false;
	}

	public int GetSubtrackIndexAtOffset(int offset)
	{
		// The subtrack whose start is the last one at or before the offset (seconds into the file).
		return Subtracks.FindLastIndex(x => x.SongOffset <= offset);
	}
}
