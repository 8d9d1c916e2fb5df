/*
 * Reads a tagged audio file (IMAudioFile) into a HeliumTrack and writes one back, and applies
 * single quick-tag edits to a track by reflection, along with a few unrelated helpers for zip
 * extraction, WPF visual tree search and subtrack filtering. A quick-tag edit runs through
 * SetTagValueByKey, which turns a tag key into a property name with GetPropNameByKey, checks the
 * property's type with IsStringProp and IsIntProp, and assigns it with one of the SetPropByName
 * overloads. ToHeliumTrack with partial set to true skips the file and audio fields, and MergeData
 * copies exactly those fields from another track. MapFromHeliumTrack goes the other way, pushing
 * the track's tag fields back into the file object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Path = System.IO.Path;
using Helium.Core.Utils.Extensions;
using ZalreLia;
using Helium.Abstractions.Models;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;

namespace Helium.App.Helpers;

/// <summary>
///     Collection of all extentions used by Helium.
/// </summary>
public static class Extenstions
{
  /// <summary>
  /// Looks up a public property by its exact, case-sensitive name on the runtime type. An unknown
  /// name does nothing. A property that has no setter, or whose type cannot take a string, makes
  /// SetValue throw. A null target throws at GetType.
  /// </summary>
  public static void SetPropByName(object target, string propName, string propValue)
  {
    // Get the Type of the object
    var type = target.GetType();
    // Get the PropertyInfo matching the property
    var property = type.GetProperty(propName);
    // If it is null, there is nothing to set
    if (property == null)
    {
      return;
    }

    // Set the property to the value
    property.SetValue(target, propValue, null);
  }

  /// <summary>
  /// Same as the string overload, but C# overload resolution picks this one for int arguments, so
  /// SetTagValueByKey's Int32Val lands here.
  /// </summary>
  public static void SetPropByName(object target, string propName, int propValue)
  {
    // Get the Type of the object
    var type = target.GetType();
    // Get the PropertyInfo matching the property
    var property = type.GetProperty(propName);
    // If it is null, there is nothing to set
    if (property == null)
    {
      return;
    }

    // Set the property to the value
    property.SetValue(target, propValue, null);
  }

  /// <summary>
  /// True only if the property exists and is declared exactly as string. A missing property makes
  /// GetProperty return null, and the NullReferenceException that follows is caught and turned into
  /// false, as is a null src.
  /// </summary>
  public static bool IsStringProp(object src, string propName)
  {
    try
    {
      if (src.GetType().GetProperty(propName).PropertyType == typeof(string))
      {
        return true;
      }

      return false;
    }
    catch
    {
      return false;
    }
  }

  /// <summary>
  /// Needs an exact int match, so an int? property returns false. A null src is checked up front,
  /// and a missing property is caught as in IsStringProp.
  /// </summary>
  public static bool IsIntProp(object src, string propName)
  {
    if (src == null) return false;

    try
    {
      if (src.GetType().GetProperty(propName).PropertyType == typeof(int))
      {
        return true;
      }

      return false;
    }
    catch
    {
      return false;
    }
  }

  /// <summary>
  /// Has no guards: a null src or an unknown property name throws instead of returning null.
  /// </summary>
  public static object GetPropValue(object src, string propName)
  {
    return src.GetType().GetProperty(propName).GetValue(src, null);
  }

  /// <summary>
  ///     Get a property name by a tag abstractions attribute
  /// </summary>
  /// <param name="key">The tag key.</param>
  /// <returns>The matching property name, or an empty string if the key is unknown.</returns>
  public static string GetPropNameByKey(string key)
  {
    // Keys are compared with ordinal, case-sensitive equality, and the first match returns. A null
    // key matches nothing and falls through to the empty string.
    if (key == "TE_ARTIST")
    {
      return "Artist";
    }

    if (key == "TE_ALBUMARTIST")
    {
      return "AlbumArtist";
    }

    if (key == "TE_COMPOSER")
    {
      return "Composer";
    }

    if (key == "TE_TITLE")
    {
      return "Title";
    }

    if (key == "TE_GENRE")
    {
      return "Genre";
    }

    if (key == "TE_ALBUM")
    {
      return "Album";
    }

    if (key == "TE_REMIX")
    {
      return "Remix";
    }

    if (key == "TE_SUBTITLE")
    {
      return "Subtitle";
    }

    if (key == "TE_RELEASEYEAR")
    {
      return "ReleaseYear";
    }

    if (key == "TE_CURRENTTRACK")
    {
      return "CurrentTrack";
    }

    if (key == "TE_TOTALTRACKS")
    {
      return "TotalTracks";
    }

    if (key == "TE_CURRENTCD")
    {
      return "CurrentCd";
    }

    if (key == "TE_TOTALCDS")
    {
      return "TotalCds";
    }

    if (key == "TE_COPYRIGHT")
    {
      return "Copyright";
    }

    if (key == "TE_RECORDINGYEAR")
    {
      return "RecordingYear";
    }

    if (key == "TE_BPM")
    {
      return "Bpm";
    }

    if (key == "TE_BANDORCH")
    {
      return "BandOrchestra";
    }

    if (key == "TE_CONDUCTOR")
    {
      return "Conductor";
    }

    // The property names do not always mirror the key: TE_LABEL maps to Publisher,
    // TE_SINGLECOMMENT to Comment and TE_FILE_OWNER to Owner.
    if (key == "TE_LABEL")
    {
      return "Publisher";
    }

    if (key == "TE_GROUPING")
    {
      return "Grouping";
    }

    if (key == "TE_SINGLECOMMENT")
    {
      return "Comment";
    }

    if (key == "TE_LYRICIST")
    {
      return "Lyricist";
    }

    if (key == "TE_PRODUCED")
    {
      return "Produced";
    }

    if (key == "TE_STUDIO")
    {
      return "Studio";
    }

    if (key == "TE_ENCODED_BY")
    {
      return "EncodedBy";
    }

    if (key == "TE_SOFTWARESETTINGS")
    {
      return "SoftwareSettings";
    }

    if (key == "TE_CATALOGNUMBER")
    {
      return "CatalogNumber";
    }

    if (key == "TE_ISRC")
    {
      return "Isrc";
    }

    if (key == "TE_ALBUMSUBTITLE")
    {
      return "AlbumSubtitle";
    }

    if (key == "TE_PARTOFSERIES")
    {
      return "PartOfSeries";
    }

    if (key == "TE_LANGUAGE")
    {
      return "Language";
    }

    if (key == "TE_MEDIA")
    {
      return "Media";
    }

    if (key == "TE_MOOD")
    {
      return "Mood";
    }

    if (key == "TE_SITUATION")
    {
      return "Situation";
    }

    if (key == "TE_PREFERENCE")
    {
      return "Preference";
    }

    if (key == "TE_TEMPO")
    {
      return "Tempo";
    }

    if (key == "TE_ARTIST_SORT_ORDER")
    {
      return "ArtistSortOrder";
    }

    if (key == "TE_TITLE_SORT_ORDER")
    {
      return "TitleSortOrder";
    }

    if (key == "TE_ALBUM_SORT_ORDER")
    {
      return "AlbumSortOrder";
    }

    if (key == "TE_ALBUM_ARTIST_SORT_ORDER")
    {
      return "AlbumArtistSortOrder";
    }

    if (key == "TE_ORG_ARTIST")
    {
      return "OrgArtist";
    }

    if (key == "TE_ORG_TITLE")
    {
      return "OrgTitle";
    }

    if (key == "TE_ORG_LYRICIST")
    {
      return "OrgLyricist";
    }

    if (key == "TE_ORG_FILENAME")
    {
      return "OrgFilename";
    }

    if (key == "TE_ORG_YEAR")
    {
      return "OrgYear";
    }

    if (key == "TE_CUSTOM1")
    {
      return "Custom1";
    }

    if (key == "TE_CUSTOM2")
    {
      return "Custom2";
    }

    if (key == "TE_CUSTOM3")
    {
      return "Custom3";
    }

    if (key == "TE_CUSTOM4")
    {
      return "Custom4";
    }

    if (key == "TE_CUSTOM5")
    {
      return "Custom5";
    }

    if (key == "TE_CUSTOM6")
    {
      return "Custom6";
    }

    if (key == "TE_CUSTOM7")
    {
      return "Custom7";
    }

    if (key == "TE_CUSTOM8")
    {
      return "Custom8";
    }

    if (key == "TE_CUSTOM9")
    {
      return "Custom9";
    }

    if (key == "TE_CUSTOM10")
    {
      return "Custom10";
    }

    if (key == "TE_ALBUM_VER")
    {
      return "AlbumVersion";
    }

    if (key == "TE_FILE_OWNER")
    {
      return "Owner";
    }

    if (key == "TE_INITIAL_KEY")
    {
      return "InitialKey";
    }

    // These three TE_QT_ keys resolve to properties that SetTagValueByKey handles in its own
    // branches rather than through the reflection setters.
    if (key == "TE_QT_RELTYPE")
    {
      return "ReleaseType";
    }

    if (key == "TE_QT_RATING")
    {
      return "Rating";
    }

    if (key == "TE_QT_TEMPERATURE")
    {
      return "Temperature";
    }

    // For an unknown key, SetTagValueByKey finds no string or int property named "" and none of
    // its special branches match, so the track is left unchanged.
    return string.Empty;
  }

  /// <summary>
  /// Applies one quick-tag change to the track. String and int properties are set by reflection;
  /// ReleaseType, Rating and Temperature are set directly from IntData.
  /// </summary>
  public static void SetTagValueByKey(this HeliumTrack trk, string key, ChangeTypeItem changeTypeItem)
  {
    var value = changeTypeItem.Data;
    // If Data is not an integer, Int32Val stays 0. For example "1999" gives 1999, while "abc" or
    // an empty string gives 0.
    int Int32Val = 0;

    if (int.TryParse(value, out var temp))
    {
      Int32Val = temp;
    }

    var propName = GetPropNameByKey(key);
    var isStringProp = IsStringProp(trk, propName);
    var isInt32Prop = IsIntProp(trk, propName);
    var isReleaseType = propName.Equals("ReleaseType");
    var isRating = propName.Equals("Rating");
    var isTemperature = propName.Equals("Temperature");

    // Rating and Temperature are taken off the generic int path, even if they are int properties,
    // so that their own IntData-based branches below handle them.
    if (isRating) isInt32Prop = false;
    if (isTemperature) isInt32Prop = false;

    // On Delete, string properties get an empty string and int properties get -1.
    if (changeTypeItem.ChangeType == QuickTagChangeType.Delete)
    {
      value = string.Empty;
      Int32Val = -1;
    }

    // Only Change and Delete do anything; any other change type leaves the track untouched. String
    // is tested before int, and each branch returns after it assigns.
    if (changeTypeItem.ChangeType == QuickTagChangeType.Change || changeTypeItem.ChangeType == QuickTagChangeType.Delete)
    {
      if (isStringProp)
      {
        SetPropByName(trk, propName, value);
        return;
      }

      if (isInt32Prop)
      {
        SetPropByName(trk, propName, Int32Val);
        return;
      }

      if (isReleaseType)
      {
        // Both Change and Delete take the value from IntData, not from Data, offset by 2. For
        // example, IntData 5 becomes enum value 3.
        var releaseType = (ZalreLia.Abstractions.Types.ReleaseTypes)(changeTypeItem.IntData - 2);
        trk.ReleaseType = releaseType;
        return;
      }

      if (isRating)
      {
        // Upsize the rating.
        var rating = TalrofenHelpers.UpsizeRating(changeTypeItem.IntData - 2);

        trk.Rating = rating;
        return;
      }

      if (isTemperature)
      {
        // Delete forces 0. Otherwise the value is IntData minus 2, so IntData 7 stores 5.
        var temperature = 
          changeTypeItem.ChangeType == QuickTagChangeType.Delete 
            ? 0 : 
            changeTypeItem.IntData - 2;

        trk.Temperature = temperature;
      }
    }
  }

  /// <summary>
  /// Copies only the file and audio fields (bitrate, file name, path, size, frequency, length, VBR
  /// flag) and leaves the target's tag fields as they are. These are the same fields that
  /// ToHeliumTrack skips when partial is true.
  /// </summary>
  public static void MergeData(this HeliumTrack target, HeliumTrack source)
  {
    target.Bitrate = source.Bitrate;
    target.Filename = source.Filename;
    target.Path = source.Path;
    target.Filesize = source.Filesize;
    target.Frequency = source.Frequency;
    target.Songlength = source.Songlength;
    target.VbrCbr = source.VbrCbr;
  }

  /// <summary>
  /// Builds a new track from the file's tag values. With partial set to true, the file-derived
  /// fields (bitrate, filename, size, frequency, path, VBR, song length) keep their default values.
  /// </summary>
  public static HeliumTrack ToHeliumTrack(this IMAudioFile af, bool partial = false)
  {
    var track = new HeliumTrack
    {
      AcoustId = af.AcoustId,
      Album = af.Album,
      AlbumArtist = af.AlbumArtist,
      AlbumArtistSortOrder = af.AlbumArtistSortOrder,
      AlbumGain = af.AlbumGain,
      AlbumSortOrder = af.AlbumSortOrder,
      AlbumSubtitle = af.AlbumSubtitle,
      AlbumVersion = af.Albumversion,
      Artist = af.Artist,
      ArtistSortOrder = af.ArtistSortOrder,
      BandOrchestra = af.BandOrchestra
    };

    if (!partial)
    {
      // If GetAudioProperties is null, the bitrate falls back to 0 through the null-conditional
      // and coalescing operators.
      track.Bitrate = af.GetAudioProperties?.Bitrate ?? 0;
    }

    track.Bpm = af.Bpm.ParseFloat();
    track.Comment = af.Comment;
    track.Composer = af.Composer;
    track.Conductor = af.Conductor;
    track.Copyright = af.Copyright;
    track.CurrentCd = af.CurrentCd;
    track.CurrentTrack = af.CurrentTrack;
    track.Custom1 = af.CustomTagField1;
    track.Custom2 = af.CustomTagField2;
    track.Custom3 = af.CustomTagField3;
    track.Custom4 = af.CustomTagField4;
    track.Custom5 = af.CustomTagField5;
    track.Custom6 = af.CustomTagField6;
    track.Custom7 = af.CustomTagField7;
    track.Custom8 = af.CustomTagField8;
    track.Custom9 = af.CustomTagField9;
    track.Custom10 = af.CustomTagField10;
    track.EncodedBy = af.EncodedBy;

    // The file name, size and frequency are read only for a full conversion of a file whose type
    // is known.
    if (!partial && af.ActiveFileType != ZalreLia.Abstractions.Types.AudioFileTypes.Unknown)
    {
      track.Filename = Path.GetFileName(af.ActiveFileName);
      track.Filesize = (int)af.GetAudioProperties.FileSize;
      track.Frequency = af.GetAudioProperties.SampleRate;
    }

    track.Genre = af.Genre;
    track.Grouping = af.ContentGroupDescription;
    track.InitialKey = af.InitialKey;
    track.Isrc = af.ISRC;
    track.Language = af.Language;
    track.Lyricist = af.Lyricist;
    track.Media = af.Media;
    track.Mood = af.Mood;
    track.Obscure = af.Obscure;
    track.OrgArtist = af.OriginalArtist;
    track.OrgLyricist = af.OriginalLyricist;
    track.OrgTitle = af.OriginalTitle;
    // Each date is split into a year and a separate month-day value. The same pattern is used for
    // recording and release dates below.
    track.OrgYear = af.OriginalRecordingDate.Year;
    track.orgy_mmdd = af.OriginalRecordingDate.MonthDayPart();
    track.Owner = af.Owner;
    track.PartOfSeries = af.PartOfSeries;
    // A null picture collection counts as 0 pictures.
    track.Pics = af.Pictures?.Count ?? 0;
    track.PlayCounter = af.PlayCounter;
    track.Preference = af.Preference;
    track.Produced = af.ProducedNotice;
    track.Publisher = af.Publisher;
    track.Rating = af.Rating;
    track.Quality = (int)af.Quality;

    track.RecordingYear = af.RecordingDate.Year;
    track.recy_mmdd = af.RecordingDate.MonthDayPart();

    track.ReleaseType = af.ReleaseType;

    track.ReleaseYear = af.ReleaseDate.Year;
    track.rely_mmdd = af.ReleaseDate.MonthDayPart();

    track.Remix = af.Remix;

    // The path, the VBR flag (1 for VBR, 0 otherwise) and the song length follow the same
    // condition as the filename block above.
    if (!partial && af.ActiveFileType != ZalreLia.Abstractions.Types.AudioFileTypes.Unknown)
    {
      track.Path = Path.GetDirectoryName(af.ActiveFileName);
      track.VbrCbr = af.GetAudioProperties.IsVbr ? 1 : 0;
      track.Songlength = (int)af.GetAudioProperties.Duration;
    }

    track.Situation = af.Situation;
    track.SoftwareSettings = af.SoftwareSettings;
    track.Subtitle = af.Subtitle;
    track.Tags = (int)af.PresentTagsAsByte;
    track.Tempo = af.Tempo;
    track.Title = af.Title;
    track.TitleSortOrder = af.TitleSortOrder;
    track.TotalCds = af.TotalCds;
    track.TotalTracks = af.TotalTracks;
    track.TrackGain = af.TrackGain;
    track.CatalogNumber = af.CatalogNumber;
    track.Temperature = af.Temperature;

    return track;
  }

  /// <summary>
  /// When overwrite is false, this calls the framework's ExtractToDirectory, which throws if a
  /// target file already exists. When it is true, each entry is extracted by hand and existing
  /// files are replaced.
  /// </summary>
  public static void ExtractToDirectoryEx(this ZipArchive archive, string destinationDirectoryName, bool overwrite)
  {
    if (!overwrite)
    {
      archive.ExtractToDirectory(destinationDirectoryName);
      return;
    }

    // The full destination path ends with exactly one separator, so the prefix check below cannot
    // match a sibling folder. For example, a root of C:\out\ does not match a path under C:\out2.
    string destinationRoot = Path.TrimEndingDirectorySeparator(Path.GetFullPath(destinationDirectoryName)) + Path.DirectorySeparatorChar;

    foreach (ZipArchiveEntry file in archive.Entries)
    {
      string completeFileName = Path.Combine(destinationDirectoryName, file.FullName);

      // An entry whose resolved path falls outside the destination, such as one named ../x.txt, is
      // skipped without an error.
      if (!Path.GetFullPath(completeFileName).StartsWith(destinationRoot, StringComparison.OrdinalIgnoreCase))
        continue;

      string directory = Path.GetDirectoryName(completeFileName);

      if (!Directory.Exists(directory))
        Directory.CreateDirectory(directory);

      // Directory entries in a zip archive have an empty Name, so for them only the folder is
      // created.
      if (file.Name != "")
        file.ExtractToFile(completeFileName, true);
    }
  }

  /// <summary>
  /// Writes the track's comment to the file as its single comment, then clears the file's multiple
  /// comments.
  /// </summary>
  public static void ClearComm(this IMAudioFile af, HeliumTrack track)
  {
    af.SetComment(track.Comment);
    af.ClearMultipleComments();
  }

  /// <summary>
  /// Writes the track's tag fields into the file object through its setters; a null track does
  /// nothing. This is the counterpart of ToHeliumTrack.
  /// </summary>
  public static void MapFromHeliumTrack(this IMAudioFile af, HeliumTrack track)
  {
    if (track == null) return;

    af.SetArtist(track.Artist);

    // Each artist's Function and Name becomes an entry. Without an Artists list, Artist alone is
    // stored as one entry with an empty function.
    if (track.Artists != null)
    {
      var ma = new MultipleArtists();

      foreach (var item in track.Artists)
      {
        ma.AddItem(item.Function, item.Name);
      }

      af.SetMultipleArtists(ma.GetContentStringForSave);
    }
    else
    {
      var ma = new MultipleArtists();
      ma.AddItem(string.Empty, track.Artist);
      af.SetMultipleArtists(ma.GetContentStringForSave);
    }

    af.SetAlbumArtist(track.AlbumArtist);
    af.SetComposer(track.Composer);
    af.SetTitle(track.Title);
    af.SetGenre(track.Genre);
    af.SetAlbum(track.Album);
    af.SetRemix(track.Remix);
    af.SetSubtitle(track.Subtitle);

    // Only the year comes from the track; the month and day are kept from the file's current
    // release date. The recording and original dates below follow the same rule.
    af.SetReleaseDate(new ZalreLia.Abstractions.Structs.ImDate(
      track.ReleaseYear, af.ReleaseDate.Month, af.ReleaseDate.Day));

    // The track and CD numbers are each packed as a current and total pair.
    var trackz = new ZalreLia.Abstractions.Structs.ImTrackNumber
    {
      Current = track.CurrentTrack, Total = track.TotalTracks
    };

    af.SetTrack(trackz);

    var cdNumber = new ZalreLia.Abstractions.Structs.ImTrackNumber
    {
      Current = track.CurrentCd, Total = track.TotalCds
    };

    af.SetCD(cdNumber);
    af.SetCopyright(track.Copyright);

    af.SetRecordingDate(new ZalreLia.Abstractions.Structs.ImDate(
      track.RecordingYear, af.RecordingDate.Month, af.RecordingDate.Day));

    // BPM is written from BpmString, while ToHeliumTrack reads it back with ParseFloat.
    af.SetBpm(track.BpmString);
    af.SetBandOrchestra(track.BandOrchestra);
    af.SetConductor(track.Conductor);
    af.SetPublisher(track.Publisher);
    af.SetRating(track.Rating);
    af.SetContentGroupDescription(track.Grouping);
    af.SetLyricist(track.Lyricist);
    af.SetProducedNotice(track.Produced);
    af.SetEncodedBy(track.EncodedBy);
    af.SetSoftwareSettings(track.SoftwareSettings);
    af.SetISRC(track.Isrc);
    af.SetAlbumSubtitle(track.AlbumSubtitle);
    af.SetPartOfSeries(track.PartOfSeries);
    af.SetLanguage(track.Language);
    af.SetMedia(track.Media);
    af.SetMood(track.Mood);
    af.SetSituation(track.Situation);
    af.SetPreference(track.Preference);
    af.SetTempo(track.Tempo);
    af.SetComment(track.Comment);
    af.SetArtistSortOrder(track.ArtistSortOrder);
    af.SetTitleSortOrder(track.TitleSortOrder);
    af.SetAlbumSortOrder(track.AlbumSortOrder);
    af.SetAlbumArtistSortOrder(track.AlbumArtistSortOrder);
    af.SetOriginalArtist(track.OrgArtist);
    af.SetOriginalLyricist(track.OrgLyricist);
    af.SetOriginalTitle(track.OrgTitle);

    af.SetOriginalRecordingDate(new ZalreLia.Abstractions.Structs.ImDate(
      track.OrgYear, af.OriginalRecordingDate.Month, af.OriginalRecordingDate.Day));

    af.SetCustomTagField1(track.Custom1);
    af.SetCustomTagField2(track.Custom2);
    af.SetCustomTagField3(track.Custom3);
    af.SetCustomTagField4(track.Custom4);
    af.SetCustomTagField5(track.Custom5);
    af.SetCustomTagField6(track.Custom6);
    af.SetCustomTagField7(track.Custom7);
    af.SetCustomTagField8(track.Custom8);
    af.SetCustomTagField9(track.Custom9);
    af.SetCustomTagField10(track.Custom10);
    af.SetAlbumversion(track.AlbumVersion);
    af.SetOwner(track.Owner);
    af.SetInitialKey(track.InitialKey);
    af.SetReleaseType(track.ReleaseType);
    af.SetCatalogNumber(track.CatalogNumber);
    af.SetTemperature(track.Temperature);
  }

  /// <summary>
  /// Depth-first search that returns the first element, the start element included, whose runtime
  /// type is exactly T. Subclasses of T do not match, and a null element gives null.
  /// </summary>
  public static T GetDescendantByType<T>(this Visual element) where T : class
  {
    if (element == null)
      return null;

    if (element.GetType() == typeof(T))
      return element as T;

    T foundElement = null;
    // The template is applied first so that a control's template parts exist before its children
    // are counted.
    if (element is FrameworkElement frameworkElement)
      frameworkElement.ApplyTemplate();

    for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
    {
      // A child that is not a Visual becomes null here, and the recursive call then returns null
      // for it.
      var visual = VisualTreeHelper.GetChild(element, i) as Visual;
      foundElement = GetDescendantByType<T>(visual);

      if (foundElement != null)
        break;
    }

    return foundElement;
  }

  /// <summary>
  /// Removes the tracks that are referenced as parent (ParentDetailId) by another track in the source list.
  /// </summary>
  public static List<HeliumTrack> FilterSubtracks(this List<HeliumTrack> source)
  {
    // Collects every ParentDetailId of 0 or more into a set, then keeps the tracks whose DetailId
    // is not in that set. For example, A(10, parent -1), B(11, parent 10) and C(12, parent 10)
    // give the set {10}, so B and C remain.
    var ids = new HashSet<int>(source.Where(x => x.ParentDetailId >= 0).Select(x => x.ParentDetailId));
    // If no track has a parent, the same list instance is returned; otherwise the result is a new
    // list.
    if (ids.Count == 0) return source;
    return source.Where(x => !ids.Contains(x.DetailId)).ToList();
  }
  
  /// <summary>
  /// Removes the tracks that are referenced as parent (ParentDetailId) by another track in the source list.
  /// </summary>
  public static List<HeliumTrack> FilterSubtracksUnoptimized(this List<HeliumTrack> source)
  {
    // Capture all tracks that have a parent reference
    var subtracks = source.Where(x => x.ParentDetailId >= 0).ToList();

    // Gives the same result as FilterSubtracks, including returning the source instance when no
    // track has a parent.
    if (subtracks.Count == 0)
      return source;

    // Build a new list that excludes any track that is the parent of a subtrack
    var filtered = new List<HeliumTrack>();

    foreach (var track in source)
    {
      // Scans the subtracks linearly for each track, so the cost grows with tracks times
      // subtracks, where the hash set version stays linear.
      if (subtracks.FirstOrDefault(x => x.ParentDetailId == track.DetailId) == null)
      {
        filtered.Add(track);
      }
    }

    return filtered;
  }
}
