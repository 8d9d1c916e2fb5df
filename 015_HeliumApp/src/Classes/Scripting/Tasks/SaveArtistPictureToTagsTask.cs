/*
 * Writes an artist's picture file, at its original size, into the tags of every track by that
 * artist as an Artist-type frame, then passes the changed files to the database update. The tracks
 * come from TrackViewBusiness by artist id, and one audio-file object is reused for each existing
 * file. Per file, the active tag is copied to ID3v2, and an Artist frame is replaced or added
 * unless one exists and overwrite is false. The ID3v2 cache, and the ID3v1 cache when present, are
 * then saved to the file-list entry's temporary files.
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

public static class SaveArtistPictureToTagsTask
{
    public static async Task SaveArtistPictureToTagsAsync(NeonScriptArtist? artist, bool overwrite)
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

        if (tracks == null || tracks.Count == 0)
        {
            return;
        }

        var imFileList = new IMFileList();
        IMAudioFile imAudioFile = AudioFileFactory.GetInstance();
        foreach (var track in tracks)
        {
            // Null tracks, empty filenames and files missing on disk are skipped without logging.
            if (!string.IsNullOrEmpty(track?.FullFilename) && File.Exists(track.FullFilename))
            {
                try
                {
                    // This flag is cleared first and set back to true only when the track keeps
                    // its existing Artist frame.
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

                    // The frame is written when none exists, or when overwrite allows replacing
                    // the first Artist frame found.
                    if (imPictureFrame == null || overwrite)
                    {
                        if (imPictureFrame != null)
                        {
                            // The artist picture path is loaded directly, with no temporary copy;
                            // the artist's name becomes the frame description.
                            imPictureFrame.LoadFromFile(artist.ArtistPicturePath, ImPictureTypes.Artist,
                                artist.ArtistName);
                        }
                        else
                        {
                            ImPictureFrame imPictureFrameNew = new ImPictureFrame();
                            imPictureFrameNew.LoadFromFile(artist.ArtistPicturePath, ImPictureTypes.Artist,
                                artist.ArtistName);
                            pictures.Add(imPictureFrameNew);
                        }

                        imAudioFile.SetPictures(pictures);
                        // Skipped tracks never enter the list, so only changed files reach
                        // UpdateTagsInDatabase.
                        imFileList.AddItem(track.FullFilename, track.DetailId, true);
                        var imFileItem = imFileList.FileList[^1];
                        imFileItem.IsChanged = true;
                        imAudioFile.SaveId3V2CacheAsFile(imFileItem.TempFilename, true);
                        // The ID3v1 tag is rewritten from ID3v2 only for files that already had
                        // one.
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
                    // A per-track failure is logged as a warning, and the remaining tracks are
                    // still processed.
                    ServiceLocator.Instance.Log.Warning("Error in SaveArtistPictureToTags: " + ex.Message);
                }
            }
        }

        await GeneralToolHelpers.UpdateTagsInDatabase(imFileList);
    }
}
