/*
 * Resolves template tokens inside a track's tag text in place: each text property goes through a
 * template-string parser, and the result is stored back on the same object. Both overloads follow
 * this pattern, each with its own parser. An IIMAudioFile must also implement ITagPropertySetter
 * and is written through its Set methods. An INeonTrack is written through its property setters.
 * Each field is parsed with the whole object as context and written before the next field is
 * parsed, so when a field is parsed, every field above it in the list has already been rewritten
 * on that object.
 */
using Helium.Abstractions.Interfaces.TagToFilename;
using ZalreLia.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Models;

using System;

namespace Lornevik.Feature.TagToFilename
{
	/// <summary>
	/// Keeps no per-call state of its own; everything a call changes lives on the object passed in.
	/// </summary>
	public class AudioFileTemplateParser : IAudioFileTemplateParser
	{
		/// <summary>
		/// Parser for IIMAudioFile text; given a field's raw text and the file, it returns the text
		/// to store. Only the audio-file overload uses it.
		/// </summary>
		private readonly IIMAudioFileTemplateStringParser _iimAudioFileTemplateStringParser;
		/// <summary>
		/// Parser for INeonTrack text; only the track overload uses it, and always passes true as
		/// its third argument.
		/// </summary>
		private readonly TemplateStringParsers.INeonTrackTemplateStringParser _neonTrackTemplateStringParser;

		/// <summary>
		/// Both parsers are stored as given, without null checks, so a missing one only shows up as
		/// an exception when the matching Process overload first calls it.
		/// </summary>
		public AudioFileTemplateParser(IIMAudioFileTemplateStringParser iimAudioFileTemplateStringParser, TemplateStringParsers.INeonTrackTemplateStringParser neonTrackTemplateStringParser)
		{
			_iimAudioFileTemplateStringParser = iimAudioFileTemplateStringParser;
			_neonTrackTemplateStringParser = neonTrackTemplateStringParser;
		}

		#region IAudioFileTemplateParser Methods

		/// <summary>
		/// This processes all fields and converts the tokens to their real values for the given audio file
		/// </summary>
		public void Process(ref IIMAudioFile audioFile)
		{
			// Writes go through ITagPropertySetter rather than the IIMAudioFile properties, so a
			// file without that interface is rejected before any field is touched and nothing is
			// left partly rewritten.
			if (!(audioFile is ITagPropertySetter))
				throw new ArgumentException("Audio file must implement IPropertySetter");

			// tagSetter and audioFile are the same object, so each Set call below changes the
			// context that every later Parse call receives.
			var tagSetter = (ITagPropertySetter)audioFile;
			// Each line reads the current value, resolves its tokens with the file as context and
			// stores the result through the matching setter. No field list is iterated, so a new
			// tag is only processed once a line for it is added here.
			tagSetter.SetArtist(_iimAudioFileTemplateStringParser.Parse(audioFile.Artist, audioFile));
			tagSetter.SetTitle(_iimAudioFileTemplateStringParser.Parse(audioFile.Title, audioFile));
			tagSetter.SetAlbum(_iimAudioFileTemplateStringParser.Parse(audioFile.Album, audioFile));
			tagSetter.SetComment(_iimAudioFileTemplateStringParser.Parse(audioFile.Comment, audioFile));
			tagSetter.SetGenre(_iimAudioFileTemplateStringParser.Parse(audioFile.Genre, audioFile));
			tagSetter.SetISRC(_iimAudioFileTemplateStringParser.Parse(audioFile.ISRC, audioFile));
			tagSetter.SetLyrics(_iimAudioFileTemplateStringParser.Parse(audioFile.Lyrics, audioFile));
			tagSetter.SetSubtitle(_iimAudioFileTemplateStringParser.Parse(audioFile.Subtitle, audioFile));
			tagSetter.SetAlbumArtist(_iimAudioFileTemplateStringParser.Parse(audioFile.AlbumArtist, audioFile));
			tagSetter.SetRemix(_iimAudioFileTemplateStringParser.Parse(audioFile.Remix, audioFile));
			tagSetter.SetArtistSortOrder(_iimAudioFileTemplateStringParser.Parse(audioFile.ArtistSortOrder, audioFile));
			tagSetter.SetAlbumSortOrder(_iimAudioFileTemplateStringParser.Parse(audioFile.AlbumSortOrder, audioFile));
			tagSetter.SetTitleSortOrder(_iimAudioFileTemplateStringParser.Parse(audioFile.TitleSortOrder, audioFile));
			tagSetter.SetBandOrchestra(_iimAudioFileTemplateStringParser.Parse(audioFile.BandOrchestra, audioFile));
			tagSetter.SetBiography(_iimAudioFileTemplateStringParser.Parse(audioFile.Biography, audioFile));
			tagSetter.SetBpm(_iimAudioFileTemplateStringParser.Parse(audioFile.Bpm, audioFile));
			tagSetter.SetComposer(_iimAudioFileTemplateStringParser.Parse(audioFile.Composer, audioFile));
			tagSetter.SetConductor(_iimAudioFileTemplateStringParser.Parse(audioFile.Conductor, audioFile));
			tagSetter.SetCopyright(_iimAudioFileTemplateStringParser.Parse(audioFile.Copyright, audioFile));
			tagSetter.SetEncodedBy(_iimAudioFileTemplateStringParser.Parse(audioFile.EncodedBy, audioFile));
			tagSetter.SetLyricist(_iimAudioFileTemplateStringParser.Parse(audioFile.Lyricist, audioFile));
			tagSetter.SetMood(_iimAudioFileTemplateStringParser.Parse(audioFile.Mood, audioFile));
			tagSetter.SetPreference(_iimAudioFileTemplateStringParser.Parse(audioFile.Preference, audioFile));
			tagSetter.SetPublisher(_iimAudioFileTemplateStringParser.Parse(audioFile.Publisher, audioFile));
			tagSetter.SetSituation(_iimAudioFileTemplateStringParser.Parse(audioFile.Situation, audioFile));
			tagSetter.SetTempo(_iimAudioFileTemplateStringParser.Parse(audioFile.Tempo, audioFile));
			tagSetter.SetOriginalTitle(_iimAudioFileTemplateStringParser.Parse(audioFile.OriginalTitle, audioFile));
			tagSetter.SetOriginalArtist(_iimAudioFileTemplateStringParser.Parse(audioFile.OriginalArtist, audioFile));
			tagSetter.SetOriginalLyricist(_iimAudioFileTemplateStringParser.Parse(audioFile.OriginalLyricist, audioFile));
			tagSetter.SetLanguage(_iimAudioFileTemplateStringParser.Parse(audioFile.Language, audioFile));
			tagSetter.SetPartOfSeries(_iimAudioFileTemplateStringParser.Parse(audioFile.PartOfSeries, audioFile));
			tagSetter.SetAlbumSubtitle(_iimAudioFileTemplateStringParser.Parse(audioFile.AlbumSubtitle, audioFile));
			tagSetter.SetMedia(_iimAudioFileTemplateStringParser.Parse(audioFile.Media, audioFile));
			tagSetter.SetSoftwareSettings(_iimAudioFileTemplateStringParser.Parse(audioFile.SoftwareSettings, audioFile));
			tagSetter.SetAlbumArtistSortOrder(_iimAudioFileTemplateStringParser.Parse(audioFile.AlbumArtistSortOrder, audioFile));
			tagSetter.SetCustomTagField1(_iimAudioFileTemplateStringParser.Parse(audioFile.CustomTagField1, audioFile));
			tagSetter.SetCustomTagField2(_iimAudioFileTemplateStringParser.Parse(audioFile.CustomTagField2, audioFile));
			tagSetter.SetCustomTagField3(_iimAudioFileTemplateStringParser.Parse(audioFile.CustomTagField3, audioFile));
			tagSetter.SetCustomTagField4(_iimAudioFileTemplateStringParser.Parse(audioFile.CustomTagField4, audioFile));
			tagSetter.SetCustomTagField5(_iimAudioFileTemplateStringParser.Parse(audioFile.CustomTagField5, audioFile));
			tagSetter.SetCustomTagField6(_iimAudioFileTemplateStringParser.Parse(audioFile.CustomTagField6, audioFile));
			tagSetter.SetCustomTagField7(_iimAudioFileTemplateStringParser.Parse(audioFile.CustomTagField7, audioFile));
			tagSetter.SetCustomTagField8(_iimAudioFileTemplateStringParser.Parse(audioFile.CustomTagField8, audioFile));
			tagSetter.SetCustomTagField9(_iimAudioFileTemplateStringParser.Parse(audioFile.CustomTagField9, audioFile));
			tagSetter.SetCustomTagField10(_iimAudioFileTemplateStringParser.Parse(audioFile.CustomTagField10, audioFile));
			tagSetter.SetInitialKey(_iimAudioFileTemplateStringParser.Parse(audioFile.InitialKey, audioFile));
			tagSetter.SetAlbumversion(_iimAudioFileTemplateStringParser.Parse(audioFile.Albumversion, audioFile));
			tagSetter.SetContentGroupDescription(_iimAudioFileTemplateStringParser.Parse(audioFile.ContentGroupDescription, audioFile));
			tagSetter.SetOwner(_iimAudioFileTemplateStringParser.Parse(audioFile.Owner, audioFile));
			tagSetter.SetProducedNotice(_iimAudioFileTemplateStringParser.Parse(audioFile.ProducedNotice, audioFile));
			tagSetter.SetCatalogNumber(_iimAudioFileTemplateStringParser.Parse(audioFile.CatalogNumber, audioFile));
			// MultipleArtists is written last of the 52 fields, so its parse sees all 51 fields
			// above it already rewritten.
			tagSetter.SetMultipleArtists(_iimAudioFileTemplateStringParser.Parse(audioFile.MultipleArtists, audioFile));
		}

		/// <summary>
		/// No interface check is needed here because INeonTrack properties are assigned directly.
		/// This overload covers fewer fields than the audio-file one. Lyrics, Biography, Bpm,
		/// PartOfSeries, Owner, CatalogNumber and the original title, artist and lyricist, among
		/// others, keep their text unchanged.
		/// </summary>
		public void Process(ref INeonTrack neonTrack)
		{
			// Each assignment replaces the property with the parser's result for its current text,
			// with the track itself as context. As in the audio-file overload, fields lower in the
			// list are parsed after the ones above them have been reassigned.
			neonTrack.Artist = _neonTrackTemplateStringParser.Parse(neonTrack.Artist, neonTrack, true);
			neonTrack.Title = _neonTrackTemplateStringParser.Parse(neonTrack.Title, neonTrack, true);
			neonTrack.Album = _neonTrackTemplateStringParser.Parse(neonTrack.Album, neonTrack, true);
			neonTrack.Comment = _neonTrackTemplateStringParser.Parse(neonTrack.Comment, neonTrack, true);
			neonTrack.Genre = _neonTrackTemplateStringParser.Parse(neonTrack.Genre, neonTrack, true);
			neonTrack.Isrc = _neonTrackTemplateStringParser.Parse(neonTrack.Isrc, neonTrack, true);
			neonTrack.Subtitle = _neonTrackTemplateStringParser.Parse(neonTrack.Subtitle, neonTrack, true);
			neonTrack.AlbumArtist = _neonTrackTemplateStringParser.Parse(neonTrack.AlbumArtist, neonTrack, true);
			neonTrack.Remix = _neonTrackTemplateStringParser.Parse(neonTrack.Remix, neonTrack, true);
			neonTrack.ArtistSortOrder = _neonTrackTemplateStringParser.Parse(neonTrack.ArtistSortOrder, neonTrack, true);
			neonTrack.AlbumSortOrder = _neonTrackTemplateStringParser.Parse(neonTrack.AlbumSortOrder, neonTrack, true);
			neonTrack.TitleSortOrder = _neonTrackTemplateStringParser.Parse(neonTrack.TitleSortOrder, neonTrack, true);
			neonTrack.BandOrchestra = _neonTrackTemplateStringParser.Parse(neonTrack.BandOrchestra, neonTrack, true);
			neonTrack.Composer = _neonTrackTemplateStringParser.Parse(neonTrack.Composer, neonTrack, true);
			neonTrack.Conductor = _neonTrackTemplateStringParser.Parse(neonTrack.Conductor, neonTrack, true);
			neonTrack.Copyright = _neonTrackTemplateStringParser.Parse(neonTrack.Copyright, neonTrack, true);
			neonTrack.EncodedBy = _neonTrackTemplateStringParser.Parse(neonTrack.EncodedBy, neonTrack, true);
			neonTrack.Lyricist = _neonTrackTemplateStringParser.Parse(neonTrack.Lyricist, neonTrack, true);
			neonTrack.Mood = _neonTrackTemplateStringParser.Parse(neonTrack.Mood, neonTrack, true);
			neonTrack.Preference = _neonTrackTemplateStringParser.Parse(neonTrack.Preference, neonTrack, true);
			neonTrack.Publisher = _neonTrackTemplateStringParser.Parse(neonTrack.Publisher, neonTrack, true);
			neonTrack.Situation = _neonTrackTemplateStringParser.Parse(neonTrack.Situation, neonTrack, true);
			neonTrack.Tempo = _neonTrackTemplateStringParser.Parse(neonTrack.Tempo, neonTrack, true);
			neonTrack.Language = _neonTrackTemplateStringParser.Parse(neonTrack.Language, neonTrack, true);
			neonTrack.AlbumSubtitle = _neonTrackTemplateStringParser.Parse(neonTrack.AlbumSubtitle, neonTrack, true);
			neonTrack.Media = _neonTrackTemplateStringParser.Parse(neonTrack.Media, neonTrack, true);
			neonTrack.SoftwareSettings = _neonTrackTemplateStringParser.Parse(neonTrack.SoftwareSettings, neonTrack, true);
			neonTrack.AlbumArtistSortOrder = _neonTrackTemplateStringParser.Parse(neonTrack.AlbumArtistSortOrder, neonTrack, true);
			neonTrack.Custom1 = _neonTrackTemplateStringParser.Parse(neonTrack.Custom1, neonTrack, true);
			neonTrack.Custom2 = _neonTrackTemplateStringParser.Parse(neonTrack.Custom2, neonTrack, true);
			neonTrack.Custom3 = _neonTrackTemplateStringParser.Parse(neonTrack.Custom3, neonTrack, true);
			neonTrack.Custom4 = _neonTrackTemplateStringParser.Parse(neonTrack.Custom4, neonTrack, true);
			neonTrack.Custom5 = _neonTrackTemplateStringParser.Parse(neonTrack.Custom5, neonTrack, true);
			neonTrack.Custom6 = _neonTrackTemplateStringParser.Parse(neonTrack.Custom6, neonTrack, true);
			neonTrack.Custom7 = _neonTrackTemplateStringParser.Parse(neonTrack.Custom7, neonTrack, true);
			neonTrack.Custom8 = _neonTrackTemplateStringParser.Parse(neonTrack.Custom8, neonTrack, true);
			neonTrack.Custom9 = _neonTrackTemplateStringParser.Parse(neonTrack.Custom9, neonTrack, true);
			neonTrack.Custom10 = _neonTrackTemplateStringParser.Parse(neonTrack.Custom10, neonTrack, true);
			// InitialKey is the last of the 39 fields reassigned, so it is parsed after all 38
			// before it.
			neonTrack.InitialKey = _neonTrackTemplateStringParser.Parse(neonTrack.InitialKey, neonTrack, true);
		}

		#endregion IAudioFileTemplateParser Methods
	}
}
