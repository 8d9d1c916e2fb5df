/*
 * Resizes an album's picture and writes it as the front cover into the tags of that album's
 * tracks, then passes the changed files to the database update. The picture is resized once into a
 * temporary PNG that every track reuses. For each existing file, the active tag is copied to ID3v2
 * and a front-cover frame is replaced or added, unless one exists and overwrite is false. The
 * ID3v2 cache, and the ID3v1 cache when that tag exists, are then saved into the file-list entry's
 * temporary files. The PNG is deleted before the list goes to UpdateTagsInDatabase.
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

public static class ResizeAndSaveAlbumPictureToTagsTask
{
    private static readonly Helium.Abstractions.Interfaces.IImLog _log = ServiceLocator.Instance.Log;

    public static async Task ResizeAndSaveAlbumPictureToTagsAsync(NeonScriptAlbum? album, bool overwrite, int width,
        int height, bool keepAspect)
    {
        if (album is null)
        {
            MessageBoxWindow.ShowMessage("No album selected", "");
            return;
        }

        if (!File.Exists(album.AlbumPicturePath))
        {
            MessageBoxWindow.ShowMessage("Album picture not found", "");
            return;
        }

        var tracks = ServiceLocator.Instance.AlbumViewBusiness.GetTracksForAlbum(album.AlbumId);

        // An album with no tracks ends the task quietly, with no message shown.
        if (tracks == null || tracks.Count == 0)
        {
            return;
        }

        var imFileList = new IMFileList();
        IMAudioFile imAudioFile = AudioFileFactory.GetInstance();
        // The resized image is written once, before the loop, so every track loads the same PNG;
        // width, height and keepAspect are passed straight to ResizeImage.
        string tmpFilename = Path.Combine(HeliumGlobal.Instance.TempPath, Guid.NewGuid().ToString());
        tmpFilename = Path.ChangeExtension(tmpFilename, ".png");
        GeneralAppHelpers.ResizeImage(album.AlbumPicturePath, tmpFilename, width, height, keepAspect);
        foreach (var track in tracks)
        {
            if (!string.IsNullOrEmpty(track?.FullFilename) && File.Exists(track.FullFilename))
            {
                try
                {
                    // This flag is cleared here and set back to true only when the track is
                    // skipped below because it already has a front cover and overwrite is false.
                    track.IgnoreChanges = false;
                    imAudioFile.LoadFile(track.FullFilename);
                    imAudioFile.CopyActiveTagTypeToId3V2();
                    List<ImPictureFrame> pictures = imAudioFile.Pictures;
                    ImPictureFrame? imPictureFrame = null;
                    try
                    {
                        imPictureFrame =
                            pictures.FirstOrDefault(x => x.PictureType == ImPictureTypes.CoverArtFront);
                    }
                    catch
                    {
                    }

                    if (imPictureFrame == null || overwrite)
                    {
                        // An existing front-cover frame is reloaded in its current place in the
                        // picture list; otherwise a new frame is appended, and the album's
                        // aggregated name is used as the description.
                        if (imPictureFrame != null)
                        {
                            imPictureFrame.LoadFromFile(tmpFilename, ImPictureTypes.CoverArtFront, album.AggregatedAlbumName);
                        }
                        else
                        {
                            ImPictureFrame imPictureFrameNew = new ImPictureFrame();
                            imPictureFrameNew.LoadFromFile(tmpFilename, ImPictureTypes.CoverArtFront, album.AggregatedAlbumName);
                            pictures.Add(imPictureFrameNew);
                        }

                        imAudioFile.SetPictures(pictures);
                        // Only tracks whose pictures were set are added to the list, so skipped
                        // tracks never reach UpdateTagsInDatabase.
                        imFileList.AddItem(track.FullFilename, track.DetailId, true);
                        var imFileItem = imFileList.FileList[^1];
                        imFileItem.IsChanged = true;
                        imAudioFile.SaveId3V2CacheAsFile(imFileItem.TempFilename, true);
                        // ID3v1 is refreshed from the ID3v2 data only for files that already carry
                        // an ID3v1 tag.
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
                    _log.Error("ResizeAndSaveAlbumPictureToTags: " + ex.Message +
                               ". File: " + track.FullFilename);
                }
            }
        }

        try
        {
            // The temporary PNG is removed after every track has been processed, whatever the
            // outcome; a failed delete is only logged.
            File.Delete(tmpFilename);
        }
        catch (Exception ex)
        {
            _log.Error("ResizeAndSaveAlbumPictureToTags: Could not  delete: " + ex.Message + ". File: " + tmpFilename);
        }

        await GeneralToolHelpers.UpdateTagsInDatabase(imFileList);
    }
}
