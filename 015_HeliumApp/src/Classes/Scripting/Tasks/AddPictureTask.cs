/*
 * Writes one picture file into the ID3v2 tags of each given track whose file exists on disk. A
 * picture of the same type is replaced, or a new one is added. Updated tags go to per-file
 * temporary files, plus an ID3v1 copy when one already exists. All processed files are then handed
 * in one batch to the database update.
 */
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Helpers;
using ZalreLia.Abstractions.Types;
using NeonScripting.Models;

namespace Helium.App.Classes.Scripting.Tasks;

public static class AddPictureTask
{
    public static async Task AddAttachedPicturesAsync(IEnumerable<NeonScriptTrack> rawTracks, string pictureFile,
        string description, ScriptAttachedPictureTypes pictureType)
    {
        // Copies into a list only when the input isn't one already, so the sequence is not
        // enumerated more than once.
        IList<NeonScriptTrack> tracks = rawTracks as IList<NeonScriptTrack> ?? new List<NeonScriptTrack>(rawTracks);

        if (!tracks.Any())
        {
            MessageBoxWindow.ShowMessage("No tracks selected");
            return;
        }

        IMFileList fileList = new();
        var audioFile = AudioFileFactory.GetInstance(false);

        foreach (var track in tracks)
        {
            // Missing files are skipped silently and never reach the file list.
            if (!File.Exists(track.FullFilename))
            {
                continue;
            }

            try
            {
                track.IgnoreChanges = false;
                audioFile.LoadFile(track.FullFilename, false);
                audioFile.CopyActiveTagTypeToId3V2();

                // The entry just added is taken as the last one in FileList, which holds only if
                // AddItem appends.
                fileList.AddItem(track.FullFilename, track.DetailId, true);
                var file = fileList.FileList[^1];
                file.IsChanged = true;

                List<ImPictureFrame> attachedPictures = audioFile.Pictures ?? [];

                // Cover maps to the front cover and CoverFrontScan to Media. Every other script
                // type becomes Other.
                ImPictureTypes internalPictureType = pictureType switch
                {
                    ScriptAttachedPictureTypes.Cover => ImPictureTypes.CoverArtFront,
                    ScriptAttachedPictureTypes.CoverFrontScan => ImPictureTypes.Media,
                    _ => ImPictureTypes.Other
                };
                // Only the first existing frame of the mapped type is overwritten. Any further
                // frames of that type stay as they are.
                var attachedPicture = attachedPictures.FirstOrDefault(x => x.PictureType == internalPictureType);

                if (attachedPicture != null)
                {
                    attachedPicture.LoadFromFile(pictureFile, internalPictureType, description);
                }
                else
                {
                    attachedPicture = new ImPictureFrame();
                    attachedPicture.LoadFromFile(pictureFile, internalPictureType, description);
                    attachedPictures.Add(attachedPicture);
                }

                audioFile.SetPictures(attachedPictures);
                audioFile.SaveId3V2CacheAsFile(file.TempFilename, true);

                // An ID3v1 cache is written only when the file already has an ID3v1 tag, so none
                // is created otherwise.
                if (audioFile.Id3V1Tag.Exists)
                {
                    audioFile.CopyToId3V1();
                    audioFile.SaveId3V1CacheAsFile(file.TempFilenameId3v1, true);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and the loop goes on. If the error comes after AddItem, the
                // file stays in the list marked changed.
                ServiceLocator.Instance.Log.Error("unable to update file: " + track.FullFilename + " " + ex.Message);
            }
        }

        await GeneralToolHelpers.UpdateTagsInDatabase(fileList, false, null, false);
    }
}
