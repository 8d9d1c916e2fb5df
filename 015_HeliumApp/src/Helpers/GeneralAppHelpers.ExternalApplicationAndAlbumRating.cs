/*
 * Launches a configured external program on the selected audio files and sets one rating on every
 * track of an album. StartExternalApplication strips the refresh and wait flags from the app's
 * parameter string, substitutes file arguments and starts the process. When refresh was requested
 * it reloads each file's tags into the temp cache files and updates the database.
 * SetAlbumRatingAsync changes the cached track and album ratings, writes the rating into each
 * existing file's ID3v2 temp cache, publishes an AlbumTracksRatedEvent and then persists the
 * changed list through UpdateTagsInDatabase.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Classes;
using Helium.App.Dal;
using Helium.App.Dialogs;
using Helium.App.Infrastructure;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.PluginEngines.GeneralPlugins.Interfaces;
using Helium.Dal.Core.Abstractions.Interfaces;
using WeltaVan;
using ZalreLia;
using ZalreLia.Id3V2.Frames;
using Microsoft.Win32;
using NeonScripting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SixLabors.ImageSharp.ColorSpaces;
using SixLabors.ImageSharp.Processing.Processors.Quantization;
using SpotifyAPI.Web;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using Telerik.Windows.Controls.ChartView;
using Telerik.Windows.Controls.GridView;
namespace Helium.App.Helpers
{
    public static partial class GeneralAppHelpers
    {
        /// <summary>
        /// Shows a message and does nothing else when the target executable is missing.
        /// customFiles, when non-empty, replaces the main window's selection for the launch.
        /// </summary>
        public static async void StartExternalApplication(ExternalApplication app, IMFileList customFiles)
        {
            if (!File.Exists(app.Target))
            {
                MessageBoxWindow.ShowMessage("Target file not found", "");
                return;
            }

            // External app can contain parameters
            // %refresh%
            // Set this parameter if the tag is written and should be reloaded in player.
            // This parameter is then removed before parameter is passed
            var param = app.Parameters;
            // The flag is detected without regard to case, then its token is removed so the
            // external program never receives it.
            bool refresh = param.Contains(APP_CMD_REFRESH, StringComparison.CurrentCultureIgnoreCase);
            param = param.Replace(APP_CMD_REFRESH, string.Empty);

            // %wait%
            // Set this parameter if the Helium app should wait until external program is closed
            bool shouldWait = param.Contains(APP_CMD_WAIT, StringComparison.CurrentCultureIgnoreCase);
            param = param.Replace(APP_CMD_WAIT, string.Empty);

            // Either flag makes the launch wait; refresh needs the wait so tags are re-read only
            // after the program has finished writing them.
            bool waitForExit = (refresh || shouldWait);

            // selfile is the main window's single selected file, while fileList comes from the
            // async multi-selection and feeds ReplaceAllArgs through its first file.
            var selfile = GetMainWindow.SelectedFile;
            var fileList = await GetMainWindow.SelectedFilesAsync();
            var selectedFile = fileList?.Files.FirstOrDefault();
            if (selectedFile != null)
                param = ExtAppsMenuHelper.ReplaceAllArgs(selectedFile, param);

            // Argument replacement has already used the main window's selection, so custom files
            // only affect the quoted file, the %files% list and the refresh pass below.
            if ((null != customFiles && null != customFiles.Files && customFiles.Files.Count > 0))
            {
                selfile = customFiles.Files.First();
                fileList = customFiles;
            }

            // Batch files are always waited on, even without %wait% or %refresh%.
            if (Path.GetExtension(app.Target).Equals(".bat", StringComparison.CurrentCultureIgnoreCase) && !waitForExit)
            {
                waitForExit = true;
            }

            // With no parameters left, the only argument is the quoted file.
            if (string.IsNullOrEmpty(param))
            {
                InternalStartProcess(app.Target, $"\"{selfile}\"", waitForExit);
            }
            else if (param.Contains(APP_CMD_FILES, StringComparison.CurrentCultureIgnoreCase))
            {
                // Every file is quoted and followed by a space, so a.mp3 and b.mp3 become "a.mp3"
                // "b.mp3" with a trailing space; a null list gives an empty string.
                var files = fileList?.FileList.Select(x => x.Filename) ?? Enumerable.Empty<string>();
                StringBuilder listOfFiles = new StringBuilder();
                foreach (string file in files)
                {
                    listOfFiles.Append($"\"{file}\" ");
                }

                var replace = param.Replace(APP_CMD_FILES, listOfFiles.ToString());
                InternalStartProcess(app.Target, replace, waitForExit);
            }
            else
            {
                // Only the full path is quoted; the bare file name and the directory are inserted
                // unquoted.
                param = param.Replace(APP_CMD_FILENAME_FULL, $"\"{selfile}\"");
                param = param.Replace(APP_CMD_FILENAME, Path.GetFileName(selfile));
                param = param.Replace(APP_CMD_DIRECTORY, Path.GetDirectoryName(selfile));
                InternalStartProcess(app.Target, param, waitForExit);
            }

            // To ensure everything is ok we must read the tag from files again in case something has changed.
            if (refresh && fileList != null)
            {
                // Runs after InternalStartProcess returns; one audio file instance is reused, each
                // LoadFile replacing the previous file's tags.
                IMAudioFile audioFile = AudioFileFactory.GetInstance();
                foreach (IMFileItem file in fileList.FileList)
                {
                    audioFile.LoadFile(file.Filename);
                    // The ID3v2 cache is always written, the ID3v1 cache only when that tag exists
                    // on the file.
                    audioFile.SaveId3V2CacheAsFile(file.TempFilename, false);
                    if (audioFile.Id3V1Tag.Exists)
                        audioFile.SaveId3V1CacheAsFile(file.TempFilenameId3v1, true);
                }

                await GeneralToolHelpers.UpdateTagsInDatabase(fileList, true, null, false);
            }
        }

        /// <summary>
        /// The cast to byte wraps values above 255, so a rating of 300 is stored as 44. Files
        /// missing on disk stay in the list with IsChanged unset.
        /// </summary>
        public static async Task SetAlbumRatingAsync(int albumId, int newRating)
        {
            // Uppdatera cache
            var trackList = AlbumViewBusiness.GetTracksForAlbum(albumId);
            var fileList = new IMFileList();

            foreach (HeliumTrack s in trackList)
            {
                fileList.AddItem(s.FullFilename, s.DetailId, true);
            }

            // One instance is reused for all tracks; LoadFile replaces its contents on each pass.
            IMAudioFile bfi = AudioFileFactory.GetInstance();
            foreach (IMFileItem file in fileList.FileList)
            {
                var cachedTrack = TrackViewBusiness.FromCacheById(file.DatabaseId); // Hämta från cache, alltid
                if (null != cachedTrack)
                    cachedTrack.Rating = (byte)newRating;

                if (File.Exists(file.Filename))
                {
                    bfi.LoadFile(file.Filename);
                    // The active tag is copied into ID3v2 first so SetRating and the ID3v2 cache
                    // save both act on the file's current tag values.
                    bfi.CopyActiveTagTypeToId3V2();
                    bfi.SetRating(newRating);
                    bfi.SaveId3V2CacheAsFile(file.TempFilename, true);
                    if (bfi.Id3V1Tag.Exists)
                        bfi.SaveId3V1CacheAsFile(file.TempFilenameId3v1, true);
                    file.IsChanged = true;
                }
            }

            var cachedAlbum = AlbumViewBusiness.AlbumFromCache(albumId); // Hämta från cache, alltid
            if (null != cachedAlbum)
                cachedAlbum.Rating = (byte)newRating;

            // Subscribers are notified before the database update below has run.
            await EventAggregator.PublishAsync(new AlbumTracksRatedEvent { AlbumId = albumId, NewRating = newRating});

            await GeneralToolHelpers.UpdateTagsInDatabase(fileList, false, null, false);
        }
    }
}
