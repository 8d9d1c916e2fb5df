/*
 * Resizes an artist's picture and writes it into the tags of every track by that artist as an
 * Artist-type picture frame, then passes the changed files to the database update. The tracks are
 * fetched asynchronously by artist id. The picture is resized once into a temporary PNG reused for
 * each track. Per file, the active tag is copied to ID3v2, and an Artist frame is replaced or
 * added unless one exists and overwrite is false. The tag caches are then saved to the list
 * entry's temporary files, and the PNG is deleted before UpdateTagsInDatabase runs.
 */
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using ZalreLia;
using ZalreLia.Abstractions.Types;
using NeonScripting.Models;

namespace Helium.App.Classes.Scripting.Tasks;

public static class ResizeAndSaveArtistPictureToTagsTask
{
    public static async Task ResizeAndSaveArtistPictureToTagsAsync(NeonScriptArtist? artist, bool overwrite,
        int width, int height, bool keepAspect)
    {
        if (artist is null)
        {
            MessageBoxWindow.ShowMessage("No artist selected", "");
            return;
        }

        if (!File.Exists(artist.ArtistPicturePath))
        {
            MessageBoxWindow.ShowMessage("Artist picture not found", "");
            return;
        }


        var tracks = await ServiceLocator.Instance.TrackViewBusiness.GetTracksFromArtistAsync(artist.ArtistId);

        // No tracks for the artist ends the task quietly, with no message shown.
        if (tracks == null || tracks.Count == 0)
        {
            return;
        }


        var imFileList = new IMFileList();
        IMAudioFile imAudioFile = AudioFileFactory.GetInstance();
        string tmpFilename = Path.Combine(HeliumGlobal.Instance.TempPath, Guid.NewGuid().ToString());
        tmpFilename = Path.ChangeExtension(tmpFilename, ".png");
        // A GUID name under the app's temp path with a .png extension; every track below loads
        // this single resized file.
        GeneralAppHelpers.ResizeImage(artist.ArtistPicturePath, tmpFilename, width, height, keepAspect);
        foreach (var track in tracks)
        {
            if (!string.IsNullOrEmpty(track?.FullFilename) && File.Exists(track.FullFilename))
            {
                try
                {
                    // This flag is cleared first and set back to true only for tracks skipped
                    // because an Artist frame exists and overwrite is false.
                    track.IgnoreChanges = false;
                    imAudioFile.LoadFile(track.FullFilename);
                    imAudioFile.CopyActiveTagTypeToId3V2();
                    List<ImPictureFrame> pictures = imAudioFile.Pictures;
                    ImPictureFrame? imPictureFrame = null;
                    try
                    {
                        imPictureFrame = pictures.FirstOrDefault(x =>
                            x.PictureType == ImPictureTypes.Artist);
                    }
                    catch
                    {
                    }

                    if (imPictureFrame == null || overwrite)
                    {
                        // An existing Artist frame is reloaded in place, otherwise a new one is
                        // appended; in both cases the artist's name is used as the description.
                        if (imPictureFrame != null)
                        {
                            imPictureFrame.LoadFromFile(tmpFilename, ImPictureTypes.Artist, artist.ArtistName);
                        }
                        else
                        {
                            ImPictureFrame imPictureFrameNew = new ImPictureFrame();
                            imPictureFrameNew.LoadFromFile(tmpFilename, ImPictureTypes.Artist, artist.ArtistName);
                            pictures.Add(imPictureFrameNew);
                        }

                        imAudioFile.SetPictures(pictures);
                        // Only changed tracks are registered, and the entry taken with [^1] is
                        // assumed to be the one just added.
                        imFileList.AddItem(track.FullFilename, track.DetailId, true);
                        var imFileItem = imFileList.FileList[^1];
                        imFileItem.IsChanged = true;
                        imAudioFile.SaveId3V2CacheAsFile(imFileItem.TempFilename, true);
                        // ID3v1 is refreshed from ID3v2 only when the file already has an ID3v1
                        // tag.
                        if (imAudioFile.Id3V1Tag.Exists)
                        {
                            imAudioFile.CopyToId3V1();
                            imAudioFile.SaveId3V1CacheAsFile(imFileItem.TempFilenameId3v1, true);
                        }
                    }
                    else
                    {
                        track.IgnoreChanges = true;
                    }
                }
                catch (Exception ex)
                {
                    // A per-track failure is logged as a warning, and the loop goes on with the
                    // next track.
                    ServiceLocator.Instance.Log.Warning("Error in ResizeAndSaveArtistPictureToTags(0): " + ex.Message);
                }
            }
        }

        try
        {
            // This runs after all tracks; if the delete fails, the warning is logged with the
            // suffix (1).
            File.Delete(tmpFilename);
        }
        catch (Exception ex)
        {
            ServiceLocator.Instance.Log.Warning("Error in ResizeAndSaveArtistPictureToTags(1): " + ex.Message);
        }

        await GeneralToolHelpers.UpdateTagsInDatabase(imFileList);
    }
}
