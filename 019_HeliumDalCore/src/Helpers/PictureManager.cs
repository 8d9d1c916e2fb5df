using System;
using System.IO;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Interfaces.TagToFilename;
using Helium.Core.Utils;

namespace Helium.Dal.Core.Helpers
{
    /// <summary>
    /// Copies album and artist pictures to where the library keeps them: the album folder, or the
    /// album/artist image folder of the settings, named "Album artist - Album" / "Artist".
    /// </summary>
    public class PictureManager : IPictureManager
    {
        private readonly IGeneralSettings _generalSettings;
        private readonly ITagToString _tagToString;
        private readonly IImLog _log;

        public PictureManager(IGeneralSettings generalSettings, ITagToString tagToString, IImLog log)
        {
            _generalSettings = generalSettings;
            _tagToString = tagToString;
            _log = log;
        }

        /// <summary>
        /// Copies to albumPath when forceCopy or the CopyPicturesToAlbumFolder setting is on (or no
        /// album image folder is set), else to the album image folder. The name is taken from the
        /// album ("Album artist - Album"), or "folder" without one; the source extension is kept.
        /// An existing target is kept unless overwrite. Returns the target, or an empty string when
        /// the source is missing or the copy fails.
        /// </summary>
        public string CopyAlbumPicture(string sourceFile, string albumPath, INeonAlbum album, bool forceCopy, bool overwrite = false)
        {
            if (string.IsNullOrEmpty(sourceFile) || !File.Exists(sourceFile))
                return string.Empty;

            var folder = forceCopy || _generalSettings.CopyPicturesToAlbumFolder || string.IsNullOrEmpty(_generalSettings.AlbumImageFolder)
                ? albumPath
                : _generalSettings.AlbumImageFolder;
            var name = album != null
                ? FileSystemHelper.ReplaceIllegalChars(album.AlbumArtist + " - " + album.AlbumName)
                : "folder";

            return CopyPicture(sourceFile, folder, name, overwrite);
        }

        /// <summary>
        /// Copies to the artist image folder as "Artist.ext", replacing an older copy. Without an
        /// artist image folder the source path is returned as it is.
        /// </summary>
        public string CopyArtistPicture(string sourceFile, string artist)
        {
            if (string.IsNullOrEmpty(sourceFile) || !File.Exists(sourceFile))
                return string.Empty;

            if (string.IsNullOrEmpty(_generalSettings.ArtistImageFolder))
                return sourceFile;

            return CopyPicture(sourceFile, _generalSettings.ArtistImageFolder, FileSystemHelper.ReplaceIllegalChars(artist), true);
        }

        private string CopyPicture(string sourceFile, string folder, string name, bool overwrite)
        {
            var extension = Path.GetExtension(sourceFile);
            if (string.IsNullOrEmpty(extension))
                extension = ".jpg";

            var target = Path.Combine(folder, name + extension);
            if (string.Equals(Path.GetFullPath(sourceFile), Path.GetFullPath(target), StringComparison.OrdinalIgnoreCase))
                return target;

            if (File.Exists(target) && !overwrite)
                return target;

            try
            {
                Directory.CreateDirectory(folder);
                File.Copy(sourceFile, target, true);
                return target;
            }
            catch (Exception ex)
            {
                _log?.Warning($"CopyPicture: unable to copy '{sourceFile}' to '{target}': {ex.Message}");
                return string.Empty;
            }
        }
    }
}
