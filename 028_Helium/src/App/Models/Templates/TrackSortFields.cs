namespace Helium.App.Models.Templates
{
	/// <summary>
	/// List of available sort fields for AdvancedSearch
	/// Used to identify a column. A column is translated to a sort field that 
	/// is suitable for a SQL search
	/// </summary>
	public enum TrackSortFields
	{
		/// <summary>
		/// None is 0, the default when no column is sorted; appending keeps existing values.
		/// </summary>
		None,
		Rating,
		Artist,
		Album,
		Title,
		Genre,
		Filename,
		Path,
		Subtitle,
		Remix,
		RecordingYear,
		Songlength,
		Filesize,
		Bpm,
		Tags,
		CurrentTrack,
		/// <summary>
		/// Values follow declaration order, so Custom1 to Custom10 are consecutive.
		/// </summary>
		TotalTracks,
		CurrentCd,
		TotalCds,
		VbrCbr,
		Bitrate,
		Frequency,
		Tempo,
		Mood,
		Preference,
		Situation,
		ItemType,
		Comment,
		Composer,
		Copyright,
		EncodedBy,
		Media,
		Produced,
		Publisher,
		ReleaseYear,
		SoftwareSettings,
		Lyricist,
		AlbumSubtitle,
		Language,
		OrgArtist,
		OrgTitle,
		OrgLyricist,
		OrgYear,
		BandOrchestra,
		Conductor,
		AlbumArtist,
		Custom1,
		Custom2,
		Custom3,
		Custom4,
		Custom5,
		Custom6,
		Custom7,
		Custom8,
		Custom9,
		Custom10,
		Isrc,
		InitialKey,
		PlayCounter,
		ReleaseType,
		AlbumGain,
		TrackGain,
		AlbumVersion
	}
}
