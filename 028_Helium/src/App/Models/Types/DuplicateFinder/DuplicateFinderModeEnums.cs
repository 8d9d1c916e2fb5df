using System;

namespace Helium.App.Models.Types.DuplicateFinder
{
	/// <summary>
	/// Tracks is 0, the default target.
	/// </summary>
	public enum DuplicateFinderTarget { Tracks, Albums };

	/// <summary>
	/// single, multiple with source, multiple without source
	/// </summary>
	public enum ProcessMode {
		/// <summary>
		/// analyse current single album or track
		/// </summary>
		Single,
		/// <summary>
		/// analyse all selected albums or tracks with selected existing album or track
		/// </summary>
		MultipleSingleSource,
		/// <summary>
		/// analyse all selected albums or tracks, no select source
		/// </summary>
		MultipleNoSource
	}
		
	/// <summary>
	/// Values are 0 to 3 in the order declared.
	/// </summary>
	public enum AlbumTitleMatchResult {Match, OneMatch, NoMatchResult, NoMatch };

	public enum DuplicateFileTypes{All, Aac, Flac, M4A, Monkey, Mpc, Mpeg, Ogg, Wave, WavPack,Wma}

	/// <summary>
	/// Backed by a byte, so values must stay within 0 to 255.
	/// </summary>
	public enum DuplicateFinderMode:byte { TitleMode, ArtistTitleMode }

	public enum DuplicateFinderSearchMode { EntireLibrary, SpecificFolder}
};
