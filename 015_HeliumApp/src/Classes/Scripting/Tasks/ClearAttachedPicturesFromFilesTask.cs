/*
 * Removes embedded pictures from the audio files of the given script tracks, then passes every
 * file it changed to the database update. A single audio-file object is reused for every file. For
 * each track whose file exists, it loads the file, copies the active tag into ID3v2, registers the
 * file in an IMFileList marked as changed, and clears the pictures into that entry's temporary tag
 * files.
 */
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using ZalreLia;
using ZalreLia.Abstractions.Types;
using NeonScripting.Models;

namespace Helium.App.Classes.Scripting.Tasks;

public static class ClearAttachedPicturesFromFilesTask
{
    public static async Task ClearAttachedPicturesFromFilesAsync(IEnumerable<NeonScriptTrack> rawTracks)
    {
        // The argument is reused when it is already a list and copied otherwise, so the emptiness
        // check and the loop do not enumerate the source twice.
        var tracks = rawTracks as IList<NeonScriptTrack> ?? [.. rawTracks];
        if (!tracks.Any())
        {
            MessageBoxWindow.ShowMessage("No tracks selected", "");
            return;
        }

        var imFileList = new IMFileList();
        IMAudioFile imAudioFile = AudioFileFactory.GetInstance();
        foreach (var track in tracks)
        {
            if (File.Exists(track.FullFilename))
            {
                try
                {
                    track.IgnoreChanges = false;
                    imAudioFile.LoadFile(track.FullFilename);
                    imAudioFile.CopyActiveTagTypeToId3V2();
                    imFileList.AddItem(track.FullFilename, track.DetailId, true);
                    // The last entry of FileList is taken as the item that AddItem just
                    // registered.
                    var imFileItem = imFileList.FileList[^1];
                    imFileItem.IsChanged = true;
                    imAudioFile.ClearPictures(imFileItem.TempFilename, imFileItem.TempFilenameId3v1);
                }
                catch (Exception ex)
                {
                    // A failure is logged and the loop goes on with the next track; files that
                    // fail are still handed to the database update if they were added before the
                    // error.
                    ServiceLocator.Instance.Log.Error("unable to update file: " + track.FullFilename + " " +
                                                      ex.Message);
                }
            }
        }

        await GeneralToolHelpers.UpdateTagsInDatabase(imFileList);
    }
}
