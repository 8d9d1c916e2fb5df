/*
 * Rewrites the text tag fields of an audio file or a track by running each field's current value
 * through a template string parser and storing the result back on the same object. Each overload
 * of Process works on one model type with the parser injected for that type. Fields are handled
 * one at a time in a fixed order, so a parse sees any fields already rewritten earlier in the same
 * pass. The caller's reference is never replaced; only the object's field values change.
 */
using System;
using Helium.Abstractions.Interfaces.TagToFilename;
using Helium.Abstractions.Interfaces.Models;
using Helium.TagToString.TemplateStringParsers;
using ZalreLia.Abstractions.Interfaces;

namespace Helium.TagToString
{
    /// <summary>
    /// Holds one template parser per model type and applies it field by field; the two Process
    /// overloads share no state beyond these injected parsers.
    /// </summary>
    public class AudioFileTemplateParser : IAudioFileTemplateParser
    {
        /// <summary>
        /// Used only by Process(ref IIMAudioFile); it must be non-null before that overload runs,
        /// as the constructor stores it as given.
        /// </summary>
        private IIMAudioFileTemplateStringParser iMAudioFileTemplateStringParser;
        /// <summary>
        /// Used only by Process(ref INeonTrack); it must be non-null before that overload runs, as
        /// the constructor stores it as given.
        /// </summary>
        private INeonTrackTemplateStringParser neonTrackTemplateStringParser;

        /// <summary>
        /// Stores both parsers without checking them, so a missing one shows up only when the
        /// matching Process overload is called.
        /// </summary>
        public AudioFileTemplateParser(IIMAudioFileTemplateStringParser iimAudioFileTemplateStringParser, INeonTrackTemplateStringParser neonTrackTemplateStringParser)
        {
            iMAudioFileTemplateStringParser = iimAudioFileTemplateStringParser;
            this.neonTrackTemplateStringParser = neonTrackTemplateStringParser;
        }

        /// <summary>
        /// Each tag value is passed to the parser together with the whole file, so a template can
        /// refer to other fields of the same file. The result goes back through a setter rather
        /// than the read-side property.
        /// </summary>
        public void Process(ref IIMAudioFile audioFile)
        {
            // The read-side interface exposes the values; writing needs the setter interface, and
            // both variables refer to the same object after the cast.
            var propertyFile = audioFile as ITagPropertySetter;
            // Nothing has been changed yet when this check fails, so a file without setters is
            // rejected with no partial rewrite.
            if (propertyFile is null)
            {
                throw new ArgumentException("Audio file must implement IPropertySetter");
            }
            // From here the order matters: each setter runs before the next Parse call, so a later
            // field's template is parsed against a file whose earlier fields have already been
            // set.
            propertyFile.SetArtist(iMAudioFileTemplateStringParser.Parse(audioFile.Artist, audioFile));
            propertyFile.SetTitle(iMAudioFileTemplateStringParser.Parse(audioFile.Title, audioFile));
            propertyFile.SetAlbum(iMAudioFileTemplateStringParser.Parse(audioFile.Album, audioFile));
            propertyFile.SetComment(iMAudioFileTemplateStringParser.Parse(audioFile.Comment, audioFile));
            propertyFile.SetGenre(iMAudioFileTemplateStringParser.Parse(audioFile.Genre, audioFile));
            propertyFile.SetISRC(iMAudioFileTemplateStringParser.Parse(audioFile.ISRC, audioFile));
            propertyFile.SetLyrics(iMAudioFileTemplateStringParser.Parse(audioFile.Lyrics, audioFile));
            propertyFile.SetSubtitle(iMAudioFileTemplateStringParser.Parse(audioFile.Subtitle, audioFile));
            propertyFile.SetAlbumArtist(iMAudioFileTemplateStringParser.Parse(audioFile.AlbumArtist, audioFile));
            propertyFile.SetRemix(iMAudioFileTemplateStringParser.Parse(audioFile.Remix, audioFile));
            propertyFile.SetArtistSortOrder(iMAudioFileTemplateStringParser.Parse(audioFile.ArtistSortOrder, audioFile));
            propertyFile.SetAlbumSortOrder(iMAudioFileTemplateStringParser.Parse(audioFile.AlbumSortOrder, audioFile));
            propertyFile.SetTitleSortOrder(iMAudioFileTemplateStringParser.Parse(audioFile.TitleSortOrder, audioFile));
            propertyFile.SetBandOrchestra(iMAudioFileTemplateStringParser.Parse(audioFile.BandOrchestra, audioFile));
            propertyFile.SetBiography(iMAudioFileTemplateStringParser.Parse(audioFile.Biography, audioFile));
            // Bpm goes through the same template parse as the text fields, unlike the track
            // overload below, which leaves Bpm untouched.
            propertyFile.SetBpm(iMAudioFileTemplateStringParser.Parse(audioFile.Bpm, audioFile));
            propertyFile.SetComposer(iMAudioFileTemplateStringParser.Parse(audioFile.Composer, audioFile));
            propertyFile.SetConductor(iMAudioFileTemplateStringParser.Parse(audioFile.Conductor, audioFile));
            propertyFile.SetCopyright(iMAudioFileTemplateStringParser.Parse(audioFile.Copyright, audioFile));
            propertyFile.SetEncodedBy(iMAudioFileTemplateStringParser.Parse(audioFile.EncodedBy, audioFile));
            propertyFile.SetLyricist(iMAudioFileTemplateStringParser.Parse(audioFile.Lyricist, audioFile));
            propertyFile.SetMood(iMAudioFileTemplateStringParser.Parse(audioFile.Mood, audioFile));
            propertyFile.SetPreference(iMAudioFileTemplateStringParser.Parse(audioFile.Preference, audioFile));
            propertyFile.SetPublisher(iMAudioFileTemplateStringParser.Parse(audioFile.Publisher, audioFile));
            propertyFile.SetSituation(iMAudioFileTemplateStringParser.Parse(audioFile.Situation, audioFile));
            propertyFile.SetTempo(iMAudioFileTemplateStringParser.Parse(audioFile.Tempo, audioFile));
            propertyFile.SetOriginalTitle(iMAudioFileTemplateStringParser.Parse(audioFile.OriginalTitle, audioFile));
            propertyFile.SetOriginalArtist(iMAudioFileTemplateStringParser.Parse(audioFile.OriginalArtist, audioFile));
            propertyFile.SetOriginalLyricist(iMAudioFileTemplateStringParser.Parse(audioFile.OriginalLyricist, audioFile));
            propertyFile.SetLanguage(iMAudioFileTemplateStringParser.Parse(audioFile.Language, audioFile));
            propertyFile.SetPartOfSeries(iMAudioFileTemplateStringParser.Parse(audioFile.PartOfSeries, audioFile));
            propertyFile.SetAlbumSubtitle(iMAudioFileTemplateStringParser.Parse(audioFile.AlbumSubtitle, audioFile));
            propertyFile.SetMedia(iMAudioFileTemplateStringParser.Parse(audioFile.Media, audioFile));
            propertyFile.SetSoftwareSettings(iMAudioFileTemplateStringParser.Parse(audioFile.SoftwareSettings, audioFile));
            propertyFile.SetAlbumArtistSortOrder(iMAudioFileTemplateStringParser.Parse(audioFile.AlbumArtistSortOrder, audioFile));
            // The ten custom fields are rewritten in ascending order, each against the file as it
            // stands after the one before.
            propertyFile.SetCustomTagField1(iMAudioFileTemplateStringParser.Parse(audioFile.CustomTagField1, audioFile));
            propertyFile.SetCustomTagField2(iMAudioFileTemplateStringParser.Parse(audioFile.CustomTagField2, audioFile));
            propertyFile.SetCustomTagField3(iMAudioFileTemplateStringParser.Parse(audioFile.CustomTagField3, audioFile));
            propertyFile.SetCustomTagField4(iMAudioFileTemplateStringParser.Parse(audioFile.CustomTagField4, audioFile));
            propertyFile.SetCustomTagField5(iMAudioFileTemplateStringParser.Parse(audioFile.CustomTagField5, audioFile));
            propertyFile.SetCustomTagField6(iMAudioFileTemplateStringParser.Parse(audioFile.CustomTagField6, audioFile));
            propertyFile.SetCustomTagField7(iMAudioFileTemplateStringParser.Parse(audioFile.CustomTagField7, audioFile));
            propertyFile.SetCustomTagField8(iMAudioFileTemplateStringParser.Parse(audioFile.CustomTagField8, audioFile));
            propertyFile.SetCustomTagField9(iMAudioFileTemplateStringParser.Parse(audioFile.CustomTagField9, audioFile));
            propertyFile.SetCustomTagField10(iMAudioFileTemplateStringParser.Parse(audioFile.CustomTagField10, audioFile));
            propertyFile.SetInitialKey(iMAudioFileTemplateStringParser.Parse(audioFile.InitialKey, audioFile));
            propertyFile.SetAlbumversion(iMAudioFileTemplateStringParser.Parse(audioFile.Albumversion, audioFile));
            propertyFile.SetContentGroupDescription(iMAudioFileTemplateStringParser.Parse(audioFile.ContentGroupDescription, audioFile));
            propertyFile.SetOwner(iMAudioFileTemplateStringParser.Parse(audioFile.Owner, audioFile));
            propertyFile.SetProducedNotice(iMAudioFileTemplateStringParser.Parse(audioFile.ProducedNotice, audioFile));
            propertyFile.SetCatalogNumber(iMAudioFileTemplateStringParser.Parse(audioFile.CatalogNumber, audioFile));
            // Multiple-artists is the last field rewritten, so every other field has already been
            // processed when its template is parsed.
            propertyFile.SetMultipleArtists(iMAudioFileTemplateStringParser.Parse(audioFile.MultipleArtists, audioFile));
        }

        /// <summary>
        /// Rewrites a smaller set of fields than the audio-file overload: Lyrics, Biography, Bpm,
        /// the Original fields, PartOfSeries, Owner, CatalogNumber and several others are not
        /// touched. Values are assigned straight to the track's properties, with no setter
        /// interface needed.
        /// </summary>
        public void Process(ref INeonTrack neonTrack)
        {
            // The same flag, true, is passed for every field in this overload; each Parse also
            // receives the track, whose earlier fields may already hold rewritten values.
            neonTrack.Artist = neonTrackTemplateStringParser.Parse(neonTrack.Artist, neonTrack, true);
            neonTrack.Title = neonTrackTemplateStringParser.Parse(neonTrack.Title, neonTrack, true);
            neonTrack.Album = neonTrackTemplateStringParser.Parse(neonTrack.Album, neonTrack, true);
            neonTrack.Comment = neonTrackTemplateStringParser.Parse(neonTrack.Comment, neonTrack, true);
            neonTrack.Genre = neonTrackTemplateStringParser.Parse(neonTrack.Genre, neonTrack, true);
            neonTrack.Isrc = neonTrackTemplateStringParser.Parse(neonTrack.Isrc, neonTrack, true);
            neonTrack.Subtitle = neonTrackTemplateStringParser.Parse(neonTrack.Subtitle, neonTrack, true);
            neonTrack.AlbumArtist = neonTrackTemplateStringParser.Parse(neonTrack.AlbumArtist, neonTrack, true);
            neonTrack.Remix = neonTrackTemplateStringParser.Parse(neonTrack.Remix, neonTrack, true);
            neonTrack.ArtistSortOrder = neonTrackTemplateStringParser.Parse(neonTrack.ArtistSortOrder, neonTrack, true);
            neonTrack.AlbumSortOrder = neonTrackTemplateStringParser.Parse(neonTrack.AlbumSortOrder, neonTrack, true);
            neonTrack.TitleSortOrder = neonTrackTemplateStringParser.Parse(neonTrack.TitleSortOrder, neonTrack, true);
            neonTrack.BandOrchestra = neonTrackTemplateStringParser.Parse(neonTrack.BandOrchestra, neonTrack, true);
            neonTrack.Composer = neonTrackTemplateStringParser.Parse(neonTrack.Composer, neonTrack, true);
            neonTrack.Conductor = neonTrackTemplateStringParser.Parse(neonTrack.Conductor, neonTrack, true);
            neonTrack.Copyright = neonTrackTemplateStringParser.Parse(neonTrack.Copyright, neonTrack, true);
            neonTrack.EncodedBy = neonTrackTemplateStringParser.Parse(neonTrack.EncodedBy, neonTrack, true);
            neonTrack.Lyricist = neonTrackTemplateStringParser.Parse(neonTrack.Lyricist, neonTrack, true);
            neonTrack.Mood = neonTrackTemplateStringParser.Parse(neonTrack.Mood, neonTrack, true);
            neonTrack.Preference = neonTrackTemplateStringParser.Parse(neonTrack.Preference, neonTrack, true);
            neonTrack.Publisher = neonTrackTemplateStringParser.Parse(neonTrack.Publisher, neonTrack, true);
            neonTrack.Situation = neonTrackTemplateStringParser.Parse(neonTrack.Situation, neonTrack, true);
            neonTrack.Tempo = neonTrackTemplateStringParser.Parse(neonTrack.Tempo, neonTrack, true);
            neonTrack.Language = neonTrackTemplateStringParser.Parse(neonTrack.Language, neonTrack, true);
            neonTrack.AlbumSubtitle = neonTrackTemplateStringParser.Parse(neonTrack.AlbumSubtitle, neonTrack, true);
            neonTrack.Media = neonTrackTemplateStringParser.Parse(neonTrack.Media, neonTrack, true);
            neonTrack.SoftwareSettings = neonTrackTemplateStringParser.Parse(neonTrack.SoftwareSettings, neonTrack, true);
            neonTrack.AlbumArtistSortOrder = neonTrackTemplateStringParser.Parse(neonTrack.AlbumArtistSortOrder, neonTrack, true);
            // The track's custom fields are named Custom1 to Custom10 here, where the audio-file
            // overload uses CustomTagField1 to CustomTagField10.
            neonTrack.Custom1 = neonTrackTemplateStringParser.Parse(neonTrack.Custom1, neonTrack, true);
            neonTrack.Custom2 = neonTrackTemplateStringParser.Parse(neonTrack.Custom2, neonTrack, true);
            neonTrack.Custom3 = neonTrackTemplateStringParser.Parse(neonTrack.Custom3, neonTrack, true);
            neonTrack.Custom4 = neonTrackTemplateStringParser.Parse(neonTrack.Custom4, neonTrack, true);
            neonTrack.Custom5 = neonTrackTemplateStringParser.Parse(neonTrack.Custom5, neonTrack, true);
            neonTrack.Custom6 = neonTrackTemplateStringParser.Parse(neonTrack.Custom6, neonTrack, true);
            neonTrack.Custom7 = neonTrackTemplateStringParser.Parse(neonTrack.Custom7, neonTrack, true);
            neonTrack.Custom8 = neonTrackTemplateStringParser.Parse(neonTrack.Custom8, neonTrack, true);
            neonTrack.Custom9 = neonTrackTemplateStringParser.Parse(neonTrack.Custom9, neonTrack, true);
            neonTrack.Custom10 = neonTrackTemplateStringParser.Parse(neonTrack.Custom10, neonTrack, true);
            // InitialKey is the last field rewritten for a track, so it sees every earlier field
            // in its final form.
            neonTrack.InitialKey = neonTrackTemplateStringParser.Parse(neonTrack.InitialKey, neonTrack, true);
        }
    }
}
