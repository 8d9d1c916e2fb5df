/*
 * Turns one template field, named by IField.Name, into text built from an INeonTrack or an
 * IIMAudioFile. Both paths switch on the upper-cased name to pick a value. A BuildField overload
 * then applies MaxLength or number padding, and BuildFieldInternal adds placeholder, prefix and
 * suffix and may remove filename-illegal characters. The track path also accepts a comma-separated
 * list of names and takes the first one HasValue reports as set. Whether characters are removed is
 * instance state: the track path sets _replaceFilenameChars on every call, and the audio-file path
 * reuses the last setting, which is true on a new instance.
 */
using Helium.Abstractions.Interfaces.TagToFilename;
using ZalreLia.Abstractions.Interfaces;
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Helium.Abstractions.Interfaces.Models;

namespace Lornevik.Feature.TagToFilename
{
	/// <summary>
	/// A track call writes candidate names into the caller's IField.Name while it runs and restores
	/// the original on each normal return.
	/// </summary>
	public class FieldParser
	{
		/// <summary>
		/// For a list such as "Album,Title" with an empty Album and Title "Live", the loop stops at
		/// TITLE and returns "Live" formatted with the field's settings. Names are not trimmed, so
		/// "Album, Title" tests " TITLE", which matches no case, and the call yields an empty
		/// string.
		/// </summary>
		public string ParseField(IField field, INeonTrack track, bool replaceFilenameChars = true)
		{
			// GetFieldValue reads the name from the field itself, which is why each candidate is
			// written into field.Name instead of being passed separately.
			string originalName = field.Name;
			if (field.Name.Contains(","))
			{
				foreach (string s in field.Name.Split(','))
				{
					// The caller's field name is set to each name in turn and restored to the
					// comma list before returning. If no candidate has a value, the last name in
					// the list is the one built below.
					field.Name = s;
					// HasValue knows fewer names than GetFieldValue. RELEASETYPE, FILETYPE, OWNER,
					// PARTOFSERIES and GROUPING always test as unset, so they are only used when
					// they are the last name. ENCODINGTYPE always tests as set, which ends the
					// search.
					if (HasValue(s.ToUpper(CultureInfo.InvariantCulture), track))
					{
						string found = GetFieldValue(field, track, replaceFilenameChars);
						field.Name = originalName;
						return found;
					}
				}
			}
			// Reached for a plain name, or after no candidate tested as set; in that case
			// field.Name still holds the last candidate, and its value is built as usual.
			string result = GetFieldValue(field, track, replaceFilenameChars);
			field.Name = originalName;
			return result;
		}

		/// <summary>
		/// Expects a single name; a comma list reaching this method matches no case and returns an
		/// empty string.
		/// </summary>
		private string GetFieldValue(IField field, INeonTrack track, bool replaceFilenameChars = true)
		{
			// Stored on the instance rather than passed down, because BuildFieldInternal reads it
			// from there.
			_replaceFilenameChars = replaceFilenameChars;

			// The invariant upper-casing makes names case-insensitive, so "album" and "Album" both
			// reach ALBUM.
			switch (field.Name.ToUpper(CultureInfo.InvariantCulture))
			{
				case "ALBUM":
					return BuildField(field, track.Album);
				case "ALBUMARTIST":
					return BuildField(field, track.AlbumArtist);
				case "ALBUM-SO":
					return BuildField(field, track.AlbumSortOrder);
				case "ALBUMSUBTITLE":
					return BuildField(field, track.AlbumSubtitle);
				case "ALBUMARTIST-SO":
					return BuildField(field, track.AlbumArtistSortOrder);
				case "ALBUMVERSION":
					return BuildField(field, track.AlbumVersion);
				case "ARTIST":
					return BuildField(field, track.Artist);
				case "ARTIST-SO":
					return BuildField(field, track.ArtistSortOrder);
				case "BANDORCHESTRA":
					return BuildField(field, track.BandOrchestra);
				case "BITRATE":
					return BuildField(field, track.Bitrate, false);
				case "BPM":
					// The cast to int drops any fraction, and since acceptZero is false, a result
					// below 1 gives an empty field even though HasValue tests Bpm above 0.
					return BuildField(field, (int)track.Bpm, false);
				case "COMMENT":
					return BuildField(field, track.Comment);
				case "COMPOSER":
					return BuildField(field, track.Composer);
				case "CONDUCTOR":
					return BuildField(field, track.Conductor);
				case "COPYRIGHT":
					return BuildField(field, track.Copyright);
				case "CD":
					return BuildField(field, track.CurrentCd, false);
				// TRACK passes acceptZero true, so track 0 prints as "0", or padded to
				// NumberPadding digits.
				case "TRACK":
					if (track.ParentDetailId > 0)
					{
						// With a parent, both numbers are built with the same field settings and
						// joined by a hyphen. With NumberPadding 2, parent 1 and track 3 give
						// "01-03". Adding prefix "[" and suffix "]" gives "[01]-[03]".
						var parent = BuildField(field, track.ParentCurrentTrack, true);
						var txt = BuildField(field, track.CurrentTrack, true);
						return parent + "-" + txt;
					}
					else
						return BuildField(field, track.CurrentTrack, true);
				case "CUSTOM1":
					return BuildField(field, track.Custom1);
				case "CUSTOM2":
					return BuildField(field, track.Custom2);
				case "CUSTOM3":
					return BuildField(field, track.Custom3);
				case "CUSTOM4":
					return BuildField(field, track.Custom4);
				case "CUSTOM5":
					return BuildField(field, track.Custom5);
				case "CUSTOM6":
					return BuildField(field, track.Custom6);
				case "CUSTOM7":
					return BuildField(field, track.Custom7);
				case "CUSTOM8":
					return BuildField(field, track.Custom8);
				case "CUSTOM9":
					return BuildField(field, track.Custom9);
				case "CUSTOM10":
					return BuildField(field, track.Custom10);
				case "ENCODEDBY":
					return BuildField(field, track.EncodedBy);
				case "ENCODINGTYPE":
					// The scan stores VbrCbr as 1 for VBR and 0 for CBR.
					return BuildField(field, track.VbrCbr == 1 ? "VBR" : "CBR");
				case "FILENAME":
					return BuildField(field, track.Filename);
				case "FREQUENCY":
					return BuildField(field, track.Frequency, false);
				case "GENRE":
					return BuildField(field, track.Genre);
				case "INITIALKEY":
					return BuildField(field, track.InitialKey);
				case "ISRC":
					return BuildField(field, track.Isrc);
				// LABEL reads Publisher; this switch has no PUBLISHER name.
				case "LABEL":
					return BuildField(field, track.Publisher);
				case "LANGUAGE":
					return BuildField(field, track.Language);
				case "LYRICIST":
					return BuildField(field, track.Lyricist);
				case "MEDIA":
					return BuildField(field, track.Media);
				case "MOOD":
					return BuildField(field, track.Mood);
				case "ORIGINALARTIST":
					return BuildField(field, track.OrgArtist);
				case "ORIGINALLYRICIST":
					return BuildField(field, track.OrgLyricist);
				case "ORIGINALTITLE":
					return BuildField(field, track.OrgTitle);
				case "PREFERENCE":
					return BuildField(field, track.Preference);
				case "PRODUCED":
					return BuildField(field, track.Produced);
				// RATING_TEXT and RATING produce the same numeric rating text.
				case "RATING_TEXT":
				case "RATING":
					return BuildField(field, track.Rating, false);
				case "RECORDINGYEAR":
					return BuildField(field, track.RecordingYear, false);
				case "RELEASEYEAR":
					return BuildField(field, track.ReleaseYear, false);
				case "REMIX":
					return BuildField(field, track.Remix);
				case "SITUATION":
					return BuildField(field, track.Situation);
				case "SOFTWARESETTINGS":
					return BuildField(field, track.SoftwareSettings);
				case "SUBTITLE":
					return BuildField(field, track.Subtitle);
				case "TEMPO":
					return BuildField(field, track.Tempo);
				case "TITLE":
					return BuildField(field, track.Title);
				case "TITLE-SO":
					return BuildField(field, track.TitleSortOrder);
				case "TOTALCDS":
					return BuildField(field, track.TotalCds, false);
				case "TOTALTRACKS":
					return BuildField(field, track.TotalTracks, false);
				case "RELEASETYPE":
					// The value is lower-cased, then its first character is upper-cased, so
					// "ALBUM" becomes "Album". The empty check keeps the [0] index from running on
					// an empty string.
					var strReleaseType = track.ReleaseTypeString.ToLowerInvariant();
					if (!string.IsNullOrEmpty(strReleaseType))
					{
						var strbuilder = new StringBuilder();
						strbuilder.Append(char.ToUpperInvariant(strReleaseType[0]));
						strbuilder.Append(strReleaseType.Substring(1));
						strReleaseType = strbuilder.ToString();
					}
					return BuildField(field, strReleaseType);
				case "FILETYPE":
					return BuildField(field, track.FileTypeString);
				case "OWNER":
					return BuildField(field, track.Owner);
				case "PARTOFSERIES":
					return BuildField(field, track.PartOfSeries);
				case "GROUPING":
					return BuildField(field, track.Grouping);
				// Unknown names return an empty string directly, without PlaceHolderText, prefix
				// or suffix.
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Audio-file path: it takes a single name only, with no comma fallback. RELEASETYPE,
		/// FILETYPE, OWNER, PARTOFSERIES and GROUPING have no case here and fall to the default
		/// empty string.
		/// </summary>
		public string ParseField(IField field, IIMAudioFile audioFile)
		{
			switch (field.Name.ToUpper())
			{
				case "ALBUM":
					return BuildField(field, audioFile.Album);
				case "ALBUMARTIST":
					return BuildField(field, audioFile.AlbumArtist);
				case "ALBUM-SO":
					return BuildField(field, audioFile.AlbumSortOrder);
				case "ALBUMSUBTITLE":
					return BuildField(field, audioFile.AlbumSubtitle);
				case "ALBUMARTIST-SO":
					return BuildField(field, audioFile.AlbumArtistSortOrder);
				case "ALBUMVERSION":
					return BuildField(field, audioFile.Albumversion);
				case "ARTIST":
					return BuildField(field, audioFile.Artist);
				case "ARTIST-SO":
					return BuildField(field, audioFile.ArtistSortOrder);
				case "BANDORCHESTRA":
					return BuildField(field, audioFile.BandOrchestra);
				case "BITRATE":
					// BITRATE, ENCODINGTYPE and FREQUENCY read GetAudioProperties rather than tag
					// fields.
					return BuildField(field, audioFile.GetAudioProperties.Bitrate, false);
				case "BPM":
					return BuildField(field, audioFile.Bpm);
				case "COMMENT":
					return BuildField(field, audioFile.Comment);
				case "COMPOSER":
					return BuildField(field, audioFile.Composer);
				case "CONDUCTOR":
					return BuildField(field, audioFile.Conductor);
				case "COPYRIGHT":
					return BuildField(field, audioFile.Copyright);
				case "CD":
					return BuildField(field, audioFile.CurrentCd, false);
				case "TRACK":
					// Unlike the track path, TRACK keeps acceptZero false here, so track 0 gives
					// an empty field rather than "0".
					return BuildField(field, audioFile.CurrentTrack, false);
				case "CUSTOM1":
					return BuildField(field, audioFile.CustomTagField1);
				case "CUSTOM2":
					return BuildField(field, audioFile.CustomTagField2);
				case "CUSTOM3":
					return BuildField(field, audioFile.CustomTagField3);
				case "CUSTOM4":
					return BuildField(field, audioFile.CustomTagField4);
				case "CUSTOM5":
					return BuildField(field, audioFile.CustomTagField5);
				case "CUSTOM6":
					return BuildField(field, audioFile.CustomTagField6);
				case "CUSTOM7":
					return BuildField(field, audioFile.CustomTagField7);
				case "CUSTOM8":
					return BuildField(field, audioFile.CustomTagField8);
				case "CUSTOM9":
					return BuildField(field, audioFile.CustomTagField9);
				case "CUSTOM10":
					return BuildField(field, audioFile.CustomTagField10);
				case "ENCODEDBY":
					return BuildField(field, audioFile.EncodedBy);
				case "ENCODINGTYPE":
					return BuildField(field, audioFile.GetAudioProperties.IsVbr ? "VBR" : "CBR");
				case "FILENAME":
					return BuildField(field, audioFile.ActiveFileName);
				case "FREQUENCY":
					return BuildField(field, audioFile.GetAudioProperties.SampleRate, false);
				case "GENRE":
					return BuildField(field, audioFile.Genre);
				case "INITIALKEY":
					return BuildField(field, audioFile.InitialKey);
				case "ISRC":
					return BuildField(field, audioFile.ISRC);
				case "LABEL":
					return BuildField(field, audioFile.Publisher);
				case "LANGUAGE":
					return BuildField(field, audioFile.Language);
				case "LYRICIST":
					return BuildField(field, audioFile.Lyricist);
				case "MEDIA":
					return BuildField(field, audioFile.Media);
				case "MOOD":
					return BuildField(field, audioFile.Mood);
				case "ORIGINALARTIST":
					return BuildField(field, audioFile.OriginalArtist);
				case "ORIGINALLYRICIST":
					return BuildField(field, audioFile.OriginalLyricist);
				case "ORIGINALTITLE":
					return BuildField(field, audioFile.OriginalTitle);
				case "PREFERENCE":
					return BuildField(field, audioFile.Preference);
				case "PRODUCED":
					return BuildField(field, audioFile.ProducedNotice);
				case "RATING_TEXT":
				case "RATING":
					return BuildField(field, audioFile.Rating, false);
				case "RECORDINGYEAR":
					return BuildField(field, audioFile.RecordingDate.Year, false);
				case "RELEASEYEAR":
					return BuildField(field, audioFile.ReleaseDate.Year, false);
				case "REMIX":
					return BuildField(field, audioFile.Remix);
				case "SITUATION":
					return BuildField(field, audioFile.Situation);
				case "SOFTWARESETTINGS":
					return BuildField(field, audioFile.SoftwareSettings);
				case "SUBTITLE":
					return BuildField(field, audioFile.Subtitle);
				case "TEMPO":
					return BuildField(field, audioFile.Tempo);
				case "TITLE":
					return BuildField(field, audioFile.Title);
				case "TITLE-SO":
					return BuildField(field, audioFile.TitleSortOrder);
				case "TOTALCDS":
					return BuildField(field, audioFile.TotalCds, false);
				case "TOTALTRACKS":
					return BuildField(field, audioFile.TotalTracks, false);
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Used only by the comma fallback. Text counts as set when it is non-null and non-empty,
		/// and numbers when they are above 0. The name must already be upper-cased, which
		/// ParseField does with the invariant culture.
		/// </summary>
		private bool HasValue(string field, INeonTrack track)
		{
			switch (field)
			{
				case "ALBUM":
					return !string.IsNullOrEmpty(track.Album);
				case "ALBUMARTIST":
					return !string.IsNullOrEmpty(track.AlbumArtist);
				case "ALBUM-SO":
					return !string.IsNullOrEmpty(track.AlbumSortOrder);
				case "ALBUMSUBTITLE":
					return !string.IsNullOrEmpty(track.AlbumSubtitle);
				case "ALBUMARTIST-SO":
					return !string.IsNullOrEmpty(track.AlbumArtistSortOrder);
				case "ALBUMVERSION":
					return !string.IsNullOrEmpty(track.AlbumVersion);
				case "ARTIST":
					return !string.IsNullOrEmpty(track.Artist);
				case "ARTIST-SO":
					return !string.IsNullOrEmpty(track.ArtistSortOrder);
				case "BANDORCHESTRA":
					return !string.IsNullOrEmpty(track.BandOrchestra);
				case "BITRATE":
					return track.Bitrate > 0;
				case "BPM":
					return track.Bpm > 0;
				case "COMMENT":
					return !string.IsNullOrEmpty(track.Comment);
				case "COMPOSER":
					return !string.IsNullOrEmpty(track.Composer);
				case "CONDUCTOR":
					return !string.IsNullOrEmpty(track.Conductor);
				case "COPYRIGHT":
					return !string.IsNullOrEmpty(track.Copyright);
				case "CD":
					return track.CurrentCd > 0;
				// Only CurrentTrack is tested, so a track whose CurrentTrack is 0 is passed over
				// even though GetFieldValue would print it as "0".
				case "TRACK":
					return track.CurrentTrack > 0;
				case "CUSTOM1":
					return !string.IsNullOrEmpty(track.Custom1);
				case "CUSTOM2":
					return !string.IsNullOrEmpty(track.Custom2);
				case "CUSTOM3":
					return !string.IsNullOrEmpty(track.Custom3);
				case "CUSTOM4":
					return !string.IsNullOrEmpty(track.Custom4);
				case "CUSTOM5":
					return !string.IsNullOrEmpty(track.Custom5);
				case "CUSTOM6":
					return !string.IsNullOrEmpty(track.Custom6);
				case "CUSTOM7":
					return !string.IsNullOrEmpty(track.Custom7);
				case "CUSTOM8":
					return !string.IsNullOrEmpty(track.Custom8);
				case "CUSTOM9":
					return !string.IsNullOrEmpty(track.Custom9);
				case "CUSTOM10":
					return !string.IsNullOrEmpty(track.Custom10);
				case "ENCODEDBY":
					return !string.IsNullOrEmpty(track.EncodedBy);
				case "ENCODINGTYPE":
					// Both branches are non-empty literals, so this case is true whatever VbrCbr
					// holds.
					return !string.IsNullOrEmpty(track.VbrCbr == 0 ? "VBR" : "CBR");
				case "FILENAME":
					return !string.IsNullOrEmpty(track.Filename);
				case "FREQUENCY":
					return track.Frequency > 0;
				case "GENRE":
					return !string.IsNullOrEmpty(track.Genre);
				case "INITIALKEY":
					return !string.IsNullOrEmpty(track.InitialKey);
				case "ISRC":
					return !string.IsNullOrEmpty(track.Isrc);
				case "LABEL":
					return !string.IsNullOrEmpty(track.Publisher);
				case "LANGUAGE":
					return !string.IsNullOrEmpty(track.Language);
				case "LYRICIST":
					return !string.IsNullOrEmpty(track.Lyricist);
				case "MEDIA":
					return !string.IsNullOrEmpty(track.Media);
				case "MOOD":
					return !string.IsNullOrEmpty(track.Mood);
				case "ORIGINALARTIST":
					return !string.IsNullOrEmpty(track.OrgArtist);
				case "ORIGINALLYRICIST":
					return !string.IsNullOrEmpty(track.OrgLyricist);
				case "ORIGINALTITLE":
					return !string.IsNullOrEmpty(track.OrgTitle);
				case "PREFERENCE":
					return !string.IsNullOrEmpty(track.Preference);
				case "PRODUCED":
					return !string.IsNullOrEmpty(track.Produced);
				case "RATING_TEXT":
				case "RATING":
					return track.Rating > 0;
				case "RECORDINGYEAR":
					return track.RecordingYear > 0;
				case "RELEASEYEAR":
					return track.ReleaseYear > 0;
				case "REMIX":
					return !string.IsNullOrEmpty(track.Remix);
				case "SITUATION":
					return !string.IsNullOrEmpty(track.Situation);
				case "SOFTWARESETTINGS":
					return !string.IsNullOrEmpty(track.SoftwareSettings);
				case "SUBTITLE":
					return !string.IsNullOrEmpty(track.Subtitle);
				case "TEMPO":
					return !string.IsNullOrEmpty(track.Tempo);
				case "TITLE":
					return !string.IsNullOrEmpty(track.Title);
				case "TITLE-SO":
					return !string.IsNullOrEmpty(track.TitleSortOrder);
				case "TOTALCDS":
					return track.TotalCds > 0;
				case "TOTALTRACKS":
					return track.TotalTracks > 0;
				// Unknown names, and names that only GetFieldValue handles, count as unset.
				default:
					return false;
			}
		}

		/// <summary>
		/// Builds the string value out of the field if it has a value
		/// </summary>
		private string BuildField(IField field, System.String value)
		{
			// MaxLength cuts the raw value before prefix and suffix are added, so the result can
			// be longer than MaxLength. A null value is left to BuildFieldInternal, as an empty one.
			if (field.MaxLength > 0 && value != null && value.Length > field.MaxLength)
			{
				value = value.Substring(0, field.MaxLength);
			}
			return BuildFieldInternal(field, value);
		}

		/// <summary>
		/// Builds the string value out of the field if it has a value
		/// </summary>
		private string BuildField(IField field, Int32 value, bool acceptZero = false)
		{
			// If the value is 0 return empty because unless acceptZero
			// is set true it is not a valid value
			if (!acceptZero && value < 1)
				return string.Empty;

			// With acceptZero false, only values of 1 and above reach this line.
			String strValue = value.ToString();

			// Negative values are shown as 0
			if (value < 0)
				strValue = "0";

			// Zero pad the value
			if (field.NumberPadding > 0)
				strValue = ZeroPadInteger(value < 0 ? 0 : value, field.NumberPadding);

			// Integer fields never go through MaxLength; only NumberPadding shapes their text.
			return BuildFieldInternal(field, strValue);
		}

		/// <summary>
		/// Builds a string representation of a field's current value
		/// </summary>
		/// <param name="field">The field to build.</param>
		/// <param name="value">The value of the field.</param>
		/// <returns>A string representation of a field that is ready for inoculation in to an output string</returns>
		private string BuildFieldInternal(IField field, System.String value)
		{
			// An empty value with no placeholder returns an empty string without prefix or suffix,
			// so an unset field leaves no stray separators in the output.
			if (string.IsNullOrEmpty(value) && string.IsNullOrEmpty(field.PlaceHolderText))
				return string.Empty;

			// The placeholder stands in for a null or empty value and receives the prefix and
			// suffix like a real value.
			if (string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(field.PlaceHolderText))
				value = field.PlaceHolderText;

			String strField = field.Prefix + value + field.Suffix;

			// Stripping runs over the prefix and suffix too, so a "/" or ":" placed in either is
			// removed whenever the flag is true.
			if (_replaceFilenameChars)
				return StripIllegalCharacters(strField);
			else
				return strField;
		}

		/// <summary>
		/// Removes or replaces filename-illegal characters from an outgoing string.
		/// </summary>
		public string StripIllegalCharacters(System.String input)
		{
			// The class removes * < > : / | ? and the double quote, which is written "" in the
			// verbatim string. Backslash is not in the set. Example: "AC/DC: Live?" becomes "ACDC
			// Live".
			String strPattern = @"([\*\<\>\:\/\|\?\*\""])";
			return Regex.Replace(input, strPattern, "");
		}

		/// <summary>
		/// Makes an integer a fixed length by prepending
		/// zeroes if need be.
		/// </summary>
		/// <param name="value">The value to process</param>
		/// <param name="len">The maximum length to be returned</param>
		/// <returns>A string representation of the integer, 0 padded, to the specified length</returns>
		private static string ZeroPadInteger(int value, int len)
		{
			// The D format specifier treats len as a minimum digit count, so 7 with len 3 gives
			// "007", while 1234 with len 2 stays "1234"; nothing is truncated.
			return String.Format("{0:D" + len.ToString() + "}", value);
		}

		/// <summary>
		/// Gets or sets whether SongFilenameGenerator's will remove/replace
		/// characters not valid for filenames.
		/// </summary>
		private bool _replaceFilenameChars = true;
	}
}
