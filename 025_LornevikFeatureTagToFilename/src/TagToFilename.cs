/*
 * Entry point for the tag-to-filename feature. Each public method first checks its arguments,
 * throwing ArgumentException for a null object or for a null or empty template. It then hands the
 * work to the injected parser for tracks, albums, artists or audio files. ApplyFilenameTemplate
 * builds on the track string template to produce a complete target path.
 */
using System;
using System.IO;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Interfaces.TagToFilename;
using Lornevik.Feature.TagToFilename.Helpers;
using Lornevik.Feature.TagToFilename.TemplateStringParsers;
using ZalreLia.Abstractions.Interfaces;
using NeonScripting;

namespace Lornevik.Feature.TagToFilename
{
    public class TagToFilename : ITagToFilename
    {
        private readonly INeonTrackTemplateStringParser _neonTrackTemplateStringParser;
        private readonly INeonAlbumTemplateStringParser _neonAlbumTemplateStringParser;
        private readonly INeonArtistTemplateStringParser _neonArtistTemplateStringParser;
        private readonly IAudioFileTemplateParser _audioFileTemplateParser;
        private readonly IAlbumCollectionsHelper _albumCollectionsHelper;


        public TagToFilename(INeonTrackTemplateStringParser neonTrackTemplateStringParser, INeonAlbumTemplateStringParser neonAlbumTemplateStringParser, IAudioFileTemplateParser audioFileTemplateParser, INeonArtistTemplateStringParser artistTemplateStringParser, IAlbumCollectionsHelper albumCollectionsHelper)
        {
            _neonTrackTemplateStringParser = neonTrackTemplateStringParser;
            _neonAlbumTemplateStringParser = neonAlbumTemplateStringParser;
            _neonArtistTemplateStringParser = artistTemplateStringParser;
            _audioFileTemplateParser = audioFileTemplateParser;
            _albumCollectionsHelper = albumCollectionsHelper;
        }

        /// <summary>
        /// Expands the template and places a relative result under the track's current folder. It
        /// then appends the track's current extension and strips forbidden characters from every
        /// path segment after the first. Example: for "D:\Music\x.flac" and an expanded result of
        /// "Band\Song", the path becomes "D:\Music\Band\Song.flac".
        /// </summary>
        public string ApplyFilenameTemplate(INeonTrack track, string template)
        {
            var result = ApplyStringTemplate(track, template);

            if (!FileSystemHelper.HasRootFolder(result))
            {
                var root = Path.GetDirectoryName(track.FullFilename);
                // GetDirectoryName returns null for a root path such as "C:\"; in that case the
                // result stays relative.
                if (root != null)
                    result = Path.Combine(root, result);
            }

            // The extension is added after the rooting step and before cleanup, so a template
            // whose result already ends in an extension gets a second one. The dot is kept because
            // GetAllowedFilename does not remove it.
            result += Path.GetExtension(track.FullFilename);

            result = FileSystemHelper.GetAllowedFilename(result);

            return result;
        }

        public string ApplyStringTemplate(INeonTrack track, string template, bool replaceFilenameChars = true)
        {
            if (track == null) throw new ArgumentException("Track cannot be null.", "track");
            if (string.IsNullOrEmpty(template)) throw new ArgumentException("Template cannot be empty.", "template");

            // The flag is passed through to every field; ApplyFilenameTemplate relies on its
            // default of true.
            return _neonTrackTemplateStringParser.Parse(template, track, replaceFilenameChars);

        }

        public string ApplyStringTemplate(INeonAlbum album, string template)
        {
            if (album == null) throw new ArgumentException("Album cannot be null.", "album");
            if (string.IsNullOrEmpty(template)) throw new ArgumentException("Template cannot be empty.", "template");

            return _neonAlbumTemplateStringParser.Parse(template, album, _albumCollectionsHelper);
        }

        public string ApplyStringTemplate(INeonArtist artist, string template)
        {
            if (artist == null) throw new ArgumentException("Artist cannot be null.", "artist");
            if (string.IsNullOrEmpty(template)) throw new ArgumentException("Template cannot be empty.", "template");

            return _neonArtistTemplateStringParser.Parse(template, artist);
        }

        public void ProcessAudioFile(ref IIMAudioFile audioFile)
        {
            if (audioFile == null) throw new ArgumentException("Audio file cannot be null.", "audioFile");

            _audioFileTemplateParser.Process(ref audioFile);
        }

        public void ProcessNeonTrack(ref INeonTrack track)
        {
            if (track == null) throw new ArgumentException("Track cannot be null.", "track");

            // Delegates to the INeonTrack overload of the audio-file parser, which rewrites the
            // track's tag properties in place.
            _audioFileTemplateParser.Process(ref track);
        }
    }
}
