/*
 * Turns a template into text for a track, album or artist by handing it to the matching template
 * parser, then applying user variables when they are set. For tracks it can also build a full file
 * path. The template result gets the track's folder when it has no root, then the track's
 * extension, user variables, segment cleaning from FileSystemHelper and trimming of each path
 * segment. Audio file and track processing are passed straight to the audio file template parser.
 * All parsers and helpers come in through the constructor and are kept for the life of the object.
 */
using System;
using System.IO;
using System.Text;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Interfaces.TagToFilename;
using Helium.TagToString.Helpers;
using Helium.TagToString.TemplateStringParsers;
using ZalreLia.Abstractions.Interfaces;

namespace Helium.TagToString
{
    public class TagToString : ITagToString
    {
        private readonly INeonTrackTemplateStringParser _neonTrackTemplateStringParser;
        private readonly INeonAlbumTemplateStringParser _neonAlbumTemplateStringParser;
        private readonly IAudioFileTemplateParser       _audioFileTemplateParser;
        private readonly INeonArtistTemplateStringParser _neonArtistTemplateStringParser;
        private readonly IAlbumCollectionsHelper        _albumCollectionsHelper;
        private readonly IUserVariables                 _userVariables;

        /// <summary>
        /// userVariables may be null; every use checks for it and then skips the variable step.
        /// </summary>
        public TagToString(INeonTrackTemplateStringParser neonTrackTemplateStringParser, 
                           INeonAlbumTemplateStringParser neonAlbumTemplateStringParser, 
                           IAudioFileTemplateParser       audioFileTemplateParser,
                           INeonArtistTemplateStringParser artistTemplateStringParser,
                           IAlbumCollectionsHelper        albumCollectionsHelper,
                           IUserVariables                 userVariables)
        {
            _neonTrackTemplateStringParser = neonTrackTemplateStringParser;
            _neonAlbumTemplateStringParser = neonAlbumTemplateStringParser;
            _audioFileTemplateParser       = audioFileTemplateParser;
            _neonArtistTemplateStringParser = artistTemplateStringParser;
            _albumCollectionsHelper        = albumCollectionsHelper;
            _userVariables                 = userVariables;
        }
        #region ITagToString Implementation

        /// <summary>
        /// An empty template gives the text "no template defined" instead of an exception.
        /// Otherwise, for example, a template giving "Artist\Title" for a track at "D:\Music\a.mp3"
        /// ends as "D:\Music\Artist\Title.mp3".
        /// </summary>
        public string ApplyFilenameTemplate(INeonTrack track, string template, bool addExtension = true)
        {
            if (string.IsNullOrEmpty(template))
                return "no template defined";

            // This goes through the track overload with replaceFilenameChars left true, and that
            // overload already applies user variables once before the full path is built.
            string filename = ApplyStringTemplate(track, template);

            // Only a result without a drive or share root is placed in the track's own folder.
            // Path.GetDirectoryName gives null for a root path such as "C:\", and the result then
            // stays relative.
            if (!FileSystemHelper.HasRootFolder(filename) && !string.IsNullOrEmpty(track.FullFilename))
            {
                string folder = Path.GetDirectoryName(track.FullFilename);
                if (folder != null)
                    filename = Path.Combine(folder, filename);
            }

            // Path.GetExtension includes the leading dot, so ".mp3" is appended as is; a file
            // without an extension adds nothing.
            if (addExtension && !string.IsNullOrEmpty(track.FullFilename))
            {
                string fileExtension = Path.GetExtension(track.FullFilename);
                if(!string.IsNullOrEmpty(fileExtension))
                    filename += fileExtension;
            }
            
			// Apply user variables after extension but before sanity trimming
            if (_userVariables != null)
                filename = _userVariables.ApplyVariables(filename);
            
			//Apply any final Helium specific filename problem sanity checks and sanitazations to the final result
            filename = FileSystemHelper.GetAllowedFilename(filename);
            
            // Each segment is trimmed of surrounding white space and the segments are joined again
            // with backslashes, so " Artist \Title.mp3" becomes "Artist\Title.mp3". Empty segments
            // stay, which keeps the leading "\\" of a share path.
            string[] parts = filename.Split('\\');
            StringBuilder sb = new StringBuilder();
            int count = 0;
            foreach (string part in parts)
            {
                sb.Append(part.Trim());
                count++;
                if (count < parts.Length)
                    sb.Append('\\');
            }

            return sb.ToString();
        }
 
        /// <summary>
        /// A null track or an empty template throws ArgumentException naming the parameter.
        /// replaceFilenameChars is handed to the track parser unchanged.
        /// </summary>
        public string ApplyStringTemplate(INeonTrack track, string template, bool replaceFilenameChars = true)
        {
            if (track == null)
                throw new ArgumentException("Track cannot be null.", "track");

            if (string.IsNullOrEmpty(template))
                throw new ArgumentException("Template cannot be empty.", "template");

            string generatedTemplateString = _neonTrackTemplateStringParser.Parse(template, track, replaceFilenameChars);

            // Apply user variables
            if (_userVariables != null)
                generatedTemplateString = _userVariables.ApplyVariables(generatedTemplateString);

            return generatedTemplateString;
        }

        public string ApplyStringTemplate(INeonAlbum album, string template, TagToStringExtraData extraData)
        {
            if (album == null)
                throw new ArgumentException("Album cannot be null.", "album");

            if (string.IsNullOrEmpty(template))
                throw new ArgumentException("Template cannot be empty.", "template");

            // The album parser gets the helper kept from the constructor, which it needs for the
            // ALBUMCOLLECTIONS field, and extraData as given.
            string generatedTemplateString = _neonAlbumTemplateStringParser.Parse(template, album, _albumCollectionsHelper, extraData);

            // Apply user variables
            if (_userVariables != null)
                generatedTemplateString = _userVariables.ApplyVariables(generatedTemplateString);

            return generatedTemplateString;
        }

        public string ApplyStringTemplate(INeonArtist artist, string template)
        {
            if (artist == null)
                throw new ArgumentException("Artist cannot be null.", "artist");

            if (string.IsNullOrEmpty(template))
                throw new ArgumentException("Template cannot be empty.", "template");

            string generatedTemplateString = _neonArtistTemplateStringParser.Parse(template, artist);

            // Apply user variables
            if (_userVariables != null)
                generatedTemplateString = _userVariables.ApplyVariables(generatedTemplateString);

            return generatedTemplateString;
        }

        /// <summary>
        /// The file is passed by reference, so the parser may replace the caller's variable with
        /// another object.
        /// </summary>
        public void ProcessAudioFile(ref IIMAudioFile audioFile)
        {
            if (audioFile == null)
                throw new ArgumentException("Audio file cannot be null.", "audioFile");

            _audioFileTemplateParser.Process(ref audioFile);
        }

        public void ProcessNeonTrack(ref INeonTrack track)
        {
            if (track == null)
                throw new ArgumentException("Track cannot be null.", "track");
            
            // Tracks go to the same audio file parser as audio files, through its track overload.
            _audioFileTemplateParser.Process(ref track);
        }

        #endregion
    }
}
