/*
 * Launches an external application for the selected files, building its command line from
 * placeholder tokens, and can reload and resave those files' tags afterwards before sending them
 * to the database. It also applies one rating to every track of an album, in the cached track and
 * album objects, in each file's tags and in the database. StartApplicationHook removes the refresh
 * and wait markers from the parameters and turns them into flags before filling in file tokens and
 * calling InternalStartProcess.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Helium.App.Classes;
using Helium.App.Dialogs;
using Helium.App.Infrastructure.Events;
using Helium.App.Models.Helpers;
using static System.String;

namespace Helium.App.Helpers
{
    public static partial class GeneralAppHelpers
    {
        /// <summary>
        /// Declared async void, so callers cannot await the launch or the tag refresh that may
        /// follow it.
        /// </summary>
        public static async void StartApplicationHook(ExternalApplication app, IMFileList? customFiles = null)
        {
            // A missing target shows a message and stops before any parameters are read.
            if (File.Exists(app.Target) == false)
            {
                MessageBoxWindow.ShowMessage("Target file not found", "");
                return;
            }

            var updateTags = false;
            var refreshTags = false;
            var args = app.Parameters;

            // The refresh marker sets both flags, so it implies the wait behaviour and also turns
            // on the tag reload after launch.
            if (args.Contains(APP_CMD_REFRESH, StringComparison.CurrentCultureIgnoreCase))
            {
                refreshTags = true;
                updateTags = true;
                args = args.Replace(APP_CMD_REFRESH, string.Empty);
            }

            if (args.Contains(APP_CMD_WAIT, StringComparison.CurrentCultureIgnoreCase))
            {
                args = args.Replace(APP_CMD_WAIT, string.Empty);
                updateTags = true;
            }

            // Captured before the custom list is checked, so a non-empty custom list can replace
            // it with its own first file.
            var selectedFile = GetMainWindow.SelectedFile;

            var fileList = await GetMainWindow.SelectedFilesAsync();
            var firstFile = fileList?.Files?.FirstOrDefault();

            if (firstFile != null)
            {
                // Tokens are filled from the main window's first selected file, before any custom
                // list replaces fileList.
                args = ExtAppsMenuHelper.ReplaceAllArgs(firstFile, args);
            }

            // If we have a custom list of files
            if (customFiles != null &&
                customFiles.Files != null &&
                customFiles.Files.Count != 0)
            {
                // A custom list takes over only when it holds at least one file.
                selectedFile = customFiles.Files.First();

                fileList = customFiles;
            }

            // Keeps fileList non-null for the [FILES] expansion and the refresh loop below.
            fileList ??= new IMFileList();
                                
            // Batch targets always run with updateTags set, even without either marker.
            if (Path.GetExtension(app.Target).Equals(".bat", StringComparison.CurrentCultureIgnoreCase) && updateTags == false)
            {
                updateTags = true;
            }

            // With no parameters left, the selected file is passed quoted as the only argument,
            // e.g. C:\a.mp3 becomes "C:\a.mp3".
            if (IsNullOrEmpty(args))
            {
                InternalStartProcess(app.Target, "\"" + selectedFile + "\"", updateTags);
            }
            // [FILES] media stuff
            else if (args.Contains(APP_CMD_FILES, StringComparison.CurrentCultureIgnoreCase))
            {
                // Each name is quoted and followed by a space, so a.mp3 and b.mp3 give "a.mp3"
                // "b.mp3" with a trailing space, inserted where the token stood.
                var files = fileList.FileList.Select(x => x.Filename);
                var sb = new StringBuilder();

                foreach (var filename in files)
                {
                    sb.Append($"\"{filename}\" ");
                }

                var param = args.Replace(APP_CMD_FILES, sb.ToString());

                InternalStartProcess(app.Target, param, updateTags);
            }
            else
            {
                // Only the full path is wrapped in quotes; the file name and directory are
                // inserted bare.
                args = args.Replace(APP_CMD_FILENAME_FULL, "\"" + selectedFile + "\"");
                args = args.Replace(APP_CMD_FILENAME, Path.GetFileName(selectedFile));
                args = args.Replace(APP_CMD_DIRECTORY, Path.GetDirectoryName(selectedFile));

                InternalStartProcess(app.Target, args, updateTags);
            }

            // Only the refresh marker continues past the launch to reload tags.
            if (refreshTags == false)
            {
                return;
            }

            // One audio-file instance is reused for every file in the list.
            var phxAudioFile = AudioFileFactory.GetInstance(false);

            // Save and refresh tags
            foreach (var imFileItem in fileList.FileList)
            {
                // Each file is reloaded and its ID3v2 cache written to its temporary file; ID3v1
                // is written only when that tag exists.
                phxAudioFile.LoadFile(imFileItem.Filename, false);
                phxAudioFile.SaveId3V2CacheAsFile(imFileItem.TempFilename, false);

                if (phxAudioFile.Id3V1Tag.Exists)
                {
                    phxAudioFile.SaveId3V1CacheAsFile(imFileItem.TempFilenameId3v1, true);
                }
            }

            // Update the database with the changed tags
            await GeneralToolHelpers.UpdateTagsInDatabase(fileList, true, null, false);
        }

        /// <summary>
        /// Updates the rating in the cache, the files and the database, in that order, for every
        /// track of the album.
        /// </summary>
        public static async Task SetRating(int albumId, int newRating)
        {
            // Get tracks for album
            var tracks = AlbumViewBusiness.GetTracksForAlbum(albumId);

            var imFileList = new IMFileList();

            // Iterate the list of album tracks
            foreach (var item in tracks)
            {
                imFileList.AddItem(item.FullFilename, item.DetailId, true);
            }

            var phxAudioFile = AudioFileFactory.GetInstance(false);

            // Iterate the list of trackIds affected
            foreach (var imFileItem in imFileList.FileList)
            {
                // Get the track from the database
                var track = TrackViewBusiness.FromCacheById(imFileItem.DatabaseId);
                // A track missing from the cache is skipped here, but its file on disk is still
                // rewritten.
                if (track != null)
                {
                    // Set the rating
                    track.Rating = (byte)newRating;
                }

                // Set the rating on the actual file
                if (File.Exists(imFileItem.Filename))
                {
                    // The active tag is copied into ID3v2 first, so the rating is set on and saved
                    // from the ID3v2 cache.
                    phxAudioFile.LoadFile(imFileItem.Filename, false);
                    phxAudioFile.CopyActiveTagTypeToId3V2();
                    phxAudioFile.SetRating(newRating);
                    phxAudioFile.SaveId3V2CacheAsFile(imFileItem.TempFilename, true);

                    if (phxAudioFile.Id3V1Tag.Exists)
                    {
                        phxAudioFile.SaveId3V1CacheAsFile(imFileItem.TempFilenameId3v1, true);
                    }

                    // Only files found on disk are flagged changed before the list goes to
                    // UpdateTagsInDatabase.
                    imFileItem.IsChanged = true;
                }
            }

            var album = AlbumViewBusiness.AlbumFromCache(albumId);
            if (album != null)
            {
                // The byte cast keeps only the low eight bits, so 256 would be stored as 0.
                album.Rating = (byte)newRating;
            }

            // Published after the cached objects are updated but before the database update.
            await GeneralAppHelpers.EventAggregator.PublishAsync(new AlbumTracksRatedEvent
            {
                AlbumId = albumId,
                NewRating = newRating
            });

            // Update the database with the changed tags
            await GeneralToolHelpers.UpdateTagsInDatabase(imFileList, false, null, false);
        }
    }
}
