/*
 * Rewrites the tag fields of one track in place. Each field's current text is treated as a
 * template and expanded against that same track. There are two entry points. IIMAudioFile objects
 * must also be ITagPropertySetter; they are expanded with the IIMAudioFileTemplateStringParser and
 * written back through its setters. INeonTrack objects are expanded with the
 * INeonTrackTemplateStringParser and have their properties assigned directly. Fields are handled
 * one after another in a fixed order, and the object being rewritten is also the context every
 * later parse reads from. Neither method reassigns the passed reference, so all changes land on
 * the object itself.
 */
using System;
using Helium.Abstractions.Interfaces.TagToFilename;
using Lornevik.Feature.TagToFilename.TemplateStringParsers;
using ZalreLia.Abstractions.Interfaces;
using NeonScripting;

namespace Lornevik.Feature.TagToFilename
{
    /// <summary>
    /// Holds only the two string parsers and keeps no other state between calls, so one instance
    /// can process files one after another.
    /// </summary>
    public class AudioFileTemplateParser : IAudioFileTemplateParser
    {
        /// <summary>
        /// Expands a template string against an IIMAudioFile; only the IIMAudioFile overload of
        /// Process uses it.
        /// </summary>
        private readonly IIMAudioFileTemplateStringParser _iimAudioFileTemplateStringParser;
        /// <summary>
        /// Expands a template string against an INeonTrack; only the INeonTrack overload of Process
        /// uses it, always with the filename-character flag set to true.
        /// </summary>
        private readonly INeonTrackTemplateStringParser _neonTrackTemplateStringParser;

        /// <summary>
        /// Both parsers are stored as given with no null check, so a missing parser only fails when
        /// the matching Process overload first calls it.
        /// </summary>
        public AudioFileTemplateParser(IIMAudioFileTemplateStringParser iimAudioFileTemplateStringParser, INeonTrackTemplateStringParser neonTrackTemplateStringParser)
        {
            _iimAudioFileTemplateStringParser = iimAudioFileTemplateStringParser;
            _neonTrackTemplateStringParser = neonTrackTemplateStringParser;
        }

        /// <summary>
        /// Expands every listed tag field of the audio file and writes each result back before
        /// moving on. With IMAudioFileTemplateStringParser, a null or empty field value is returned
        /// unchanged, so blank fields stay blank. Nothing is returned: callers read the results
        /// from the same audio file object.
        /// </summary>
        public void Process(ref IIMAudioFile audioFile)
        {
            // The type test also rejects a null audio file, because the is operator yields false
            // for null. Callers therefore get this ArgumentException rather than a
            // NullReferenceException, and nothing has been written when it is thrown.
            if (!(audioFile is ITagPropertySetter))
            {
                throw new ArgumentException("Audio file must implement IPropertySetter");
            }

            // The cast cannot fail after the check above. The setter view and audioFile are one
            // object, so every value written through it changes the file that the following parses
            // use as context.
            var iTagPropertySetter = (ITagPropertySetter)audioFile;

            // Each line reads the raw value through the IIMAudioFile getter, expands it with the
            // whole file as context for placeholder lookups, and passes the result to the matching
            // setter. The setters write to the same object the parser reads from. So when a
            // template in one field names another field, it may see that field before or after its
            // own rewrite, depending on which line runs first. Reordering these lines can
            // therefore change the output.
            iTagPropertySetter.SetArtist(_iimAudioFileTemplateStringParser.Parse(audioFile.Artist, audioFile));
            iTagPropertySetter.SetTitle(_iimAudioFileTemplateStringParser.Parse(audioFile.Title, audioFile));
            iTagPropertySetter.SetAlbum(_iimAudioFileTemplateStringParser.Parse(audioFile.Album, audioFile));
            iTagPropertySetter.SetComment(_iimAudioFileTemplateStringParser.Parse(audioFile.Comment, audioFile));
            iTagPropertySetter.SetGenre(_iimAudioFileTemplateStringParser.Parse(audioFile.Genre, audioFile));
            iTagPropertySetter.SetISRC(_iimAudioFileTemplateStringParser.Parse(audioFile.ISRC, audioFile));
            iTagPropertySetter.SetLyrics(_iimAudioFileTemplateStringParser.Parse(audioFile.Lyrics, audioFile));
            iTagPropertySetter.SetSubtitle(_iimAudioFileTemplateStringParser.Parse(audioFile.Subtitle, audioFile));
            iTagPropertySetter.SetAlbumArtist(_iimAudioFileTemplateStringParser.Parse(audioFile.AlbumArtist, audioFile));
            iTagPropertySetter.SetRemix(_iimAudioFileTemplateStringParser.Parse(audioFile.Remix, audioFile));
            iTagPropertySetter.SetArtistSortOrder(_iimAudioFileTemplateStringParser.Parse(audioFile.ArtistSortOrder, audioFile));
            iTagPropertySetter.SetAlbumSortOrder(_iimAudioFileTemplateStringParser.Parse(audioFile.AlbumSortOrder, audioFile));
            iTagPropertySetter.SetTitleSortOrder(_iimAudioFileTemplateStringParser.Parse(audioFile.TitleSortOrder, audioFile));
            iTagPropertySetter.SetBandOrchestra(_iimAudioFileTemplateStringParser.Parse(audioFile.BandOrchestra, audioFile));
            iTagPropertySetter.SetBiography(_iimAudioFileTemplateStringParser.Parse(audioFile.Biography, audioFile));
            // Bpm, Tempo and Preference are handled like the text fields: whatever the getter
            // returns is used as template text, and the parsed string goes to the setter.
            iTagPropertySetter.SetBpm(_iimAudioFileTemplateStringParser.Parse(audioFile.Bpm, audioFile));
            iTagPropertySetter.SetComposer(_iimAudioFileTemplateStringParser.Parse(audioFile.Composer, audioFile));
            iTagPropertySetter.SetConductor(_iimAudioFileTemplateStringParser.Parse(audioFile.Conductor, audioFile));
            iTagPropertySetter.SetCopyright(_iimAudioFileTemplateStringParser.Parse(audioFile.Copyright, audioFile));
            iTagPropertySetter.SetEncodedBy(_iimAudioFileTemplateStringParser.Parse(audioFile.EncodedBy, audioFile));
            iTagPropertySetter.SetLyricist(_iimAudioFileTemplateStringParser.Parse(audioFile.Lyricist, audioFile));
            iTagPropertySetter.SetMood(_iimAudioFileTemplateStringParser.Parse(audioFile.Mood, audioFile));
            iTagPropertySetter.SetPreference(_iimAudioFileTemplateStringParser.Parse(audioFile.Preference, audioFile));
            iTagPropertySetter.SetPublisher(_iimAudioFileTemplateStringParser.Parse(audioFile.Publisher, audioFile));
            iTagPropertySetter.SetSituation(_iimAudioFileTemplateStringParser.Parse(audioFile.Situation, audioFile));
            iTagPropertySetter.SetTempo(_iimAudioFileTemplateStringParser.Parse(audioFile.Tempo, audioFile));
            iTagPropertySetter.SetOriginalTitle(_iimAudioFileTemplateStringParser.Parse(audioFile.OriginalTitle, audioFile));
            iTagPropertySetter.SetOriginalArtist(_iimAudioFileTemplateStringParser.Parse(audioFile.OriginalArtist, audioFile));
            iTagPropertySetter.SetOriginalLyricist(_iimAudioFileTemplateStringParser.Parse(audioFile.OriginalLyricist, audioFile));
            iTagPropertySetter.SetLanguage(_iimAudioFileTemplateStringParser.Parse(audioFile.Language, audioFile));
            iTagPropertySetter.SetPartOfSeries(_iimAudioFileTemplateStringParser.Parse(audioFile.PartOfSeries, audioFile));
            iTagPropertySetter.SetAlbumSubtitle(_iimAudioFileTemplateStringParser.Parse(audioFile.AlbumSubtitle, audioFile));
            iTagPropertySetter.SetMedia(_iimAudioFileTemplateStringParser.Parse(audioFile.Media, audioFile));
            iTagPropertySetter.SetSoftwareSettings(_iimAudioFileTemplateStringParser.Parse(audioFile.SoftwareSettings, audioFile));
            iTagPropertySetter.SetAlbumArtistSortOrder(_iimAudioFileTemplateStringParser.Parse(audioFile.AlbumArtistSortOrder, audioFile));
            // The ten custom fields follow the same per-field rule as the named ones, so a
            // template stored in any of them is expanded as well.
            iTagPropertySetter.SetCustomTagField1(_iimAudioFileTemplateStringParser.Parse(audioFile.CustomTagField1, audioFile));
            iTagPropertySetter.SetCustomTagField2(_iimAudioFileTemplateStringParser.Parse(audioFile.CustomTagField2, audioFile));
            iTagPropertySetter.SetCustomTagField3(_iimAudioFileTemplateStringParser.Parse(audioFile.CustomTagField3, audioFile));
            iTagPropertySetter.SetCustomTagField4(_iimAudioFileTemplateStringParser.Parse(audioFile.CustomTagField4, audioFile));
            iTagPropertySetter.SetCustomTagField5(_iimAudioFileTemplateStringParser.Parse(audioFile.CustomTagField5, audioFile));
            iTagPropertySetter.SetCustomTagField6(_iimAudioFileTemplateStringParser.Parse(audioFile.CustomTagField6, audioFile));
            iTagPropertySetter.SetCustomTagField7(_iimAudioFileTemplateStringParser.Parse(audioFile.CustomTagField7, audioFile));
            iTagPropertySetter.SetCustomTagField8(_iimAudioFileTemplateStringParser.Parse(audioFile.CustomTagField8, audioFile));
            iTagPropertySetter.SetCustomTagField9(_iimAudioFileTemplateStringParser.Parse(audioFile.CustomTagField9, audioFile));
            iTagPropertySetter.SetCustomTagField10(_iimAudioFileTemplateStringParser.Parse(audioFile.CustomTagField10, audioFile));
            iTagPropertySetter.SetInitialKey(_iimAudioFileTemplateStringParser.Parse(audioFile.InitialKey, audioFile));
            iTagPropertySetter.SetAlbumversion(_iimAudioFileTemplateStringParser.Parse(audioFile.Albumversion, audioFile));
            iTagPropertySetter.SetContentGroupDescription(_iimAudioFileTemplateStringParser.Parse(audioFile.ContentGroupDescription, audioFile));
            iTagPropertySetter.SetOwner(_iimAudioFileTemplateStringParser.Parse(audioFile.Owner, audioFile));
            iTagPropertySetter.SetProducedNotice(_iimAudioFileTemplateStringParser.Parse(audioFile.ProducedNotice, audioFile));
            iTagPropertySetter.SetCatalogNumber(_iimAudioFileTemplateStringParser.Parse(audioFile.CatalogNumber, audioFile));
            iTagPropertySetter.SetMultipleArtists(_iimAudioFileTemplateStringParser.Parse(audioFile.MultipleArtists, audioFile));
        }

        /// <summary>
        /// Expands a fixed set of the track's tag properties in place, passing true as the parser's
        /// replaceFilenameChars flag for every one of them. Only the properties assigned below
        /// change. This list is shorter than the audio-file overload's and lacks, for example,
        /// Lyrics, Bpm and CatalogNumber. There is no null check on the track here;
        /// TagToFilename.ProcessNeonTrack rejects null before calling in.
        /// </summary>
        public void Process(ref INeonTrack neonTrack)
        {
            // Each assignment completes before the next property is read, so a later property's
            // template is expanded against the track as already updated above. A property that
            // holds null reaches NeonTrackTemplateStringParser.Parse, where Regex.Replace throws
            // ArgumentNullException. An empty string comes back empty.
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
            // Custom1 to Custom10 correspond to CustomTagField1 to CustomTagField10 in the
            // audio-file overload and follow the same rule.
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
            neonTrack.InitialKey = _neonTrackTemplateStringParser.Parse(neonTrack.InitialKey, neonTrack, true);
        }
    }
}
