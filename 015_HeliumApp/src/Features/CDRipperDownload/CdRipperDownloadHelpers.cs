/*
 * Copies tag metadata between track objects by reflection, matching writable properties by name
 * through ObjectHelpers and skipping a fixed list of names. MapResultToOriginalSource walks a
 * result view-model's tags and writes each one onto the tag at the same position plus an offset in
 * another view-model. Bpm, Txxx, MultipleArtists and TrackLength follow their own rules there, and
 * an optional front cover is loaded from a file. MapFromHeliumTrack and MapToHeliumTrack copy
 * between HeliumTrack and TagItem in each direction. Each method has its own copy of the skip
 * list, and only the first one also lists "MultipleArtists".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Helium.Abstractions.Models;
using Helium.App.Features.TagEditor;
using Helium.App.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using ZalreLia.Abstractions.Types;
using ZalreLia.TagFormats.ID3v2;
using HeliumTrack = Helium.App.Models.Types.HeliumTrack;

namespace Helium.App.Features.CDRipperDownload;

public static class CdRipperDownloadHelpers
{
    public static void MapResultToOriginalSource(TagEditorVm vm, TagEditorVm originalSource, int sourceOffset,
        string pictureFile, bool mapTrackLengths)
    {
        // Txxx, MultipleArtists and TrackLength are listed so that the plain copy ignores them and
        // the else branch below handles them. IndexOf compares case-sensitively, so a property
        // named "Bpm" does not match "BPM" and goes to the Bpm branch instead.
        var propertiesToSkip = new List<string>(["DatabaseId", "Filename", "Row", "AudioFileType", "BandOrch", "Conductor", "Biography", "EncodedBy", "SoftwareSettings",
            "InitialKey", "Preference", "Tempo", "AlbumSortOrder", "AlbumArtistSortOrder", "OrgArtist", "OrgTitle", 
            "OrgLyricist", "OrgFilename", "FileOwner", "OrgYear", "Rating", "ReleaseTypeValue", "Comments",
            "Pictures", "PopularityValue", "Popularity", "QualityValue", "Quality", "ArtistUrl", "AudioFileUrl", "BuyCdUrl",
            "LabelUrl", "RadioUrl", "Txxx", "ArtistString", "MultipleArtists", "HasMultipleArtists", "StartOffset", "EndOffset",
            "TrackLength", "IsSelected", "MarkedForDelete", "BPM"]);

        // Both null checks return before anything is written, so a missing list leaves the
        // original untouched.
        if(vm.Tags == null) return;
        if(originalSource == null || originalSource.Tags == null) return;

        // The file check runs once, so if the file is missing no track gets a cover.
        var hasPicture = !string.IsNullOrEmpty(pictureFile) && File.Exists(pictureFile);

        // li counts result tracks and advances only after a track has been mapped.
        var li = 0;
        foreach (var trk in vm.Tags)
        {
            if (li >= 0 && li < originalSource.Tags.Count)
            {
                // With an offset of 2 and 10 source tags, result track 8 would target index 10, so
                // the method returns there and later tracks get neither tags nor cover.
                if (li + sourceOffset > originalSource.Tags.Count - 1)
                    return;
                var osi = originalSource.Tags[li + sourceOffset];
                // Property names come from the runtime type of the result track and are written
                // onto the original tag under the same names.
                var properties = trk.GetType().GetProperties();
                foreach (var prop in properties)
                {
                    if (prop.CanWrite)
                    {
                        var name = prop.Name;
                        if (propertiesToSkip.IndexOf(name) == -1)
                        {
                            var value = ObjectHelpers.GetPropValue(trk, name);
                            // The result's Bpm is written only when the original's value is an int
                            // or a float that is zero or negative, so an existing tempo is kept. A
                            // value of any other type is never overwritten.
                            if (name.Equals("Bpm", StringComparison.CurrentCultureIgnoreCase))
                            {
                                var iv = ObjectHelpers.GetPropValue(osi, name);
                                if (iv is int)
                                {
                                    var i = (int)iv;
                                    if (i <= 0)
                                        ObjectHelpers.SetPropValue(osi, name, value);
                                }

                                if (iv is float)
                                {
                                    var i = (float)iv;
                                    if (i <= 0)
                                        ObjectHelpers.SetPropValue(osi, name, value);
                                }
                            }
                            else
                                ObjectHelpers.SetPropValue(osi, name, value);
                        }
                        else
                        {
                            if (name.Equals("txxx", StringComparison.CurrentCultureIgnoreCase))
                                MapTxxx(trk, osi, name);
                            else
                            {
                                if (name.Equals("MultipleArtists", StringComparison.CurrentCultureIgnoreCase))
                                    MapMultipleArtists(trk, osi);
                                else
                                {
                                    // TrackLength is copied only on request, and other skipped
                                    // names stay as they are on the target.
                                    if (name.Equals("TrackLength", StringComparison.CurrentCultureIgnoreCase) &&
                                        mapTrackLengths)
                                        osi.TrackLength = trk.TrackLength;
                                }
                            }
                        }
                    }
                }

                // The cover is applied after the properties for every mapped track, from the same
                // file each time.
                if (hasPicture) AssignCoverArtFront(pictureFile, osi);

                li += 1;
            }
        }
    }

    /// <summary>
    /// Reloads the first existing CoverArtFront picture from the file, or adds a new one if there
    /// is none. The album name is passed along, or "Unknown album" when it is null.
    /// </summary>
    private static void AssignCoverArtFront(string filename, TagItem tag)
    {
        tag.Pictures ??= [];

        var fs = tag.Pictures.FirstOrDefault(x => x.PictureType == ImPictureTypes.CoverArtFront);
        if(fs==null)
        {
            var frontcover = new ImPictureFrame();
            frontcover.LoadFromFile(filename, ImPictureTypes.CoverArtFront, tag.Album ?? "Unknown album");
            tag.Pictures.Add(frontcover);
        }
        else
        {
            fs.LoadFromFile(filename, ImPictureTypes.CoverArtFront, tag.Album ?? "Unknown album");
        }

        tag.PicturesChanges();
    }

    /// <summary>
    /// A null source clears the target's artists. Otherwise the target gets a newly built
    /// MultipleArtists, and a blank or whitespace sort order falls back to the artist name.
    /// </summary>
    private static void MapMultipleArtists(TagItem trk, TagItem osi)
    {
        var multipleArtists = trk.MultipleArtists;
        if (multipleArtists == null)
        {
            osi.MultipleArtists = null;
            return;
        }

        var ms = new MultipleArtists();
        foreach (var art in multipleArtists.Items)
        {
            var sortArtist = string.IsNullOrWhiteSpace(art.ArtistSortOrder) ? art.Artist : art.ArtistSortOrder;
            ms.AddItem(art.Command, art.Artist, sortArtist, art.DiscogsArtistId);
        }

        osi.MultipleArtists = ms;
    }

    /// <summary>
    /// Merges TXXX frames by description, ignoring case. A match gets its content updated and the
    /// rest are appended, while target frames the source lacks are kept. Two source frames with the
    /// same new description add one frame, and the second one's content ends up in it.
    /// </summary>
    private static void MapTxxx(TagItem trk, TagItem osi, string name)
    {
        var fromTxxx = ObjectHelpers.GetPropValue(trk, name) as List<Id3V2TXXXWXXXFrame>;
        if (fromTxxx == null) return;

        foreach (var txxx in fromTxxx)
        {
            var toTxxx = osi.Txxx?.FirstOrDefault(x =>
                x.Description.Equals(txxx.Description, StringComparison.CurrentCultureIgnoreCase));
            if (toTxxx != null)
                toTxxx.Content = txxx.Content;
            else
            {
                osi.Txxx ??= [];
                osi.Txxx.Add(new Id3V2TXXXWXXXFrame { Content = txxx.Content, Description = txxx.Description });
            }
        }
    }

    /// <summary>
    /// Builds a new TagItem from the track's writable properties. MultipleArtists is not skipped
    /// here, so it goes through the generic copy.
    /// </summary>
    public static TagItem MapFromHeliumTrack(HeliumTrack track)
    {
        var propertiesToSkip = new List<string>(["DatabaseId", "Filename", "Row", "AudioFileType", "BandOrch", "Conductor", "Biography", "EncodedBy", "SoftwareSettings",
            "InitialKey", "Preference", "Tempo", "AlbumSortOrder", "AlbumArtistSortOrder", "OrgArtist", "OrgTitle", 
            "OrgLyricist", "OrgFilename", "FileOwner", "OrgYear", "Rating", "ReleaseTypeValue", "Comments",
            "Pictures", "PopularityValue", "Popularity", "QualityValue", "Quality", "ArtistUrl", "AudioFileUrl", "BuyCdUrl",
            "LabelUrl", "RadioUrl", "Txxx", "ArtistString", "HasMultipleArtists", "StartOffset", "EndOffset",
            "TrackLength", "IsSelected", "MarkedForDelete", "BPM"]);

        var ti = new TagItem();
        var properties = track.GetType().GetProperties();
        foreach (var prop in properties)
        {
            if (prop.CanWrite)
            {
                var name = prop.Name;
                if (propertiesToSkip.IndexOf(name) == -1)
                {
                    var value = ObjectHelpers.GetPropValue(track, name);
                    ObjectHelpers.SetPropValue(ti, name, value);
                }
            }
        }

        // DatabaseId is skipped in the loop and taken from DetailId instead.
        ti.DatabaseId = track.DetailId;

        return ti;
    }

    /// <summary>
    /// Writes onto the given HeliumTrack in place, using the TagItem's writable property names.
    /// DatabaseId is skipped, so the track's identity is not changed.
    /// </summary>
    public static void MapToHeliumTrack(TagItem tagItem, HeliumTrack source)
    {
        var propertiesToSkip = new List<string>(["DatabaseId", "Filename", "Row", "AudioFileType", "BandOrch", "Conductor", "Biography", "EncodedBy", "SoftwareSettings",
            "InitialKey", "Preference", "Tempo", "AlbumSortOrder", "AlbumArtistSortOrder", "OrgArtist", "OrgTitle", 
            "OrgLyricist", "OrgFilename", "FileOwner", "OrgYear", "Rating", "ReleaseTypeValue", "Comments",
            "Pictures", "PopularityValue", "Popularity", "QualityValue", "Quality", "ArtistUrl", "AudioFileUrl", "BuyCdUrl",
            "LabelUrl", "RadioUrl", "Txxx", "ArtistString", "HasMultipleArtists", "StartOffset", "EndOffset",
            "TrackLength", "IsSelected", "MarkedForDelete", "BPM"]);

        var os = source;

        var properties = tagItem.GetType().GetProperties();
        foreach (var prop in properties)
        {
            if (prop.CanWrite)
            {
                var name = prop.Name;
                if (propertiesToSkip.IndexOf(name) == -1)
                {
                    var value = ObjectHelpers.GetPropValue(tagItem, name);
                    ObjectHelpers.SetPropValue(os, name, value);
                }
            }
        }
    }
}
