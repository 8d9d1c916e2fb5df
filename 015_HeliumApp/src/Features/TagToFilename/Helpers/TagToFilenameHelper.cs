/*
 * Holds two shared lists of menu items, each pairing a display label with a placeholder token of
 * the form {{name}} in its Value. Both lists are static readonly fields built by collection
 * initializers, so they exist once per process and are filled when the class's static fields are
 * first initialized. Most labels come from TranslationHelper.GetString with StringCasing.Normal,
 * while the ten custom entries of the second list take their labels from ColumnNames. Consumers
 * bind to or read the collections directly; nothing here parses or substitutes the tokens.
 */
#region

using System.Collections.ObjectModel;
using Helium.App.Features.TagToFilename.Models;
using Helium.App.Helpers;

#endregion

namespace Helium.App.Features.TagToFilename.Helpers;

/// <summary>
/// Carries no instance state: all of its data sits in the two static fields, so creating an
/// instance gives nothing beyond what the static fields already provide.
/// </summary>
public class TagToFilenameHelper
{
  /// <summary>
  /// Each label is looked up once, when the static fields initialize, and the result is stored as a
  /// plain string. It shows whatever TranslationHelper returned at that moment and does not follow
  /// later changes. The readonly modifier only stops the field from being reassigned; the
  /// collection itself can still be changed. Any Add or Remove is seen by every user of this shared
  /// instance, and ObservableCollection raises CollectionChanged so bound views update. Each Value
  /// is a complete token including its braces. For example, the album entry stores "{{album}}", and
  /// the sort-order entries add a suffix, as in "{{albumartist-so}}".
  /// </summary>
  public static readonly ObservableCollection<MenuItem> MenuItems = new()
  {
    new MenuItem {Text = TranslationHelper.GetString("te_album", StringCasing.Normal), Value = "{{album}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_albumartist", StringCasing.Normal), Value = "{{albumartist}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_albumartistsortorder", StringCasing.Normal), Value = "{{albumartist-so}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_albumsubtitle", StringCasing.Normal), Value = "{{albumsubtitle}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_artist", StringCasing.Normal), Value = "{{artist}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_artistsortorder", StringCasing.Normal), Value = "{{artist-so}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_bandorch", StringCasing.Normal), Value = "{{bandorchestra}}" },
    new MenuItem {Text = TranslationHelper.GetString("Bitrate", StringCasing.Normal), Value = "{{bitrate}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_bpm", StringCasing.Normal), Value = "{{bpm}}" },
    new MenuItem {Text = TranslationHelper.GetString("CatalogNumber", StringCasing.Normal), Value = "{{catalognumber}}" },
    new MenuItem {Text = TranslationHelper.GetString("Comment", StringCasing.Normal), Value = "{{comment}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_composer", StringCasing.Normal), Value = "{{composer}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_conductor", StringCasing.Normal), Value = "{{conductor}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_copyright", StringCasing.Normal), Value = "{{copyright}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_currentcd", StringCasing.Normal), Value = "{{cd}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_currenttrack", StringCasing.Normal), Value = "{{track}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_custom1", StringCasing.Normal), Value = "{{custom1}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_custom2", StringCasing.Normal), Value = "{{custom2}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_custom3", StringCasing.Normal), Value = "{{custom3}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_custom4", StringCasing.Normal), Value = "{{custom4}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_custom5", StringCasing.Normal), Value = "{{custom5}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_custom6", StringCasing.Normal), Value = "{{custom6}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_custom7", StringCasing.Normal), Value = "{{custom7}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_custom8", StringCasing.Normal), Value = "{{custom8}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_custom9", StringCasing.Normal), Value = "{{custom9}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_custom10", StringCasing.Normal), Value = "{{custom10}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_encodedby", StringCasing.Normal), Value = "{{encodedby}}" },
    new MenuItem {Text = TranslationHelper.GetString("EncodingType", StringCasing.Normal), Value = "{{encodingtype}}" },
    new MenuItem {Text = TranslationHelper.GetString("Filename", StringCasing.Normal), Value = "{{filename}}" },
    new MenuItem {Text = TranslationHelper.GetString("FilenameNoExt", StringCasing.Normal), Value = "{{filenamenoext}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_fileowner", StringCasing.Normal), Value = "{{owner}}" },
    new MenuItem {Text = TranslationHelper.GetString("Frequency", StringCasing.Normal), Value = "{{frequency}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_genre", StringCasing.Normal), Value = "{{genre}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_initialkey", StringCasing.Normal), Value = "{{initialkey}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_isrc", StringCasing.Normal), Value = "{{isrc}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_label", StringCasing.Normal), Value = "{{label}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_language", StringCasing.Normal), Value = "{{language}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_lyricist", StringCasing.Normal), Value = "{{lyricist}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_media", StringCasing.Normal), Value = "{{media}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_mood", StringCasing.Normal), Value = "{{mood}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_orgartist", StringCasing.Normal), Value = "{{originalartist}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_orglyricist", StringCasing.Normal), Value = "{{originallyricist}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_orgtitle", StringCasing.Normal), Value = "{{originaltitle}}" },
    new MenuItem {Text = TranslationHelper.GetString("PartOfSeries", StringCasing.Normal), Value = "{{partofseries}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_preference", StringCasing.Normal), Value = "{{preference}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_produced", StringCasing.Normal), Value = "{{produced}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_rating", StringCasing.Normal), Value = "{{rating}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_recordingyear", StringCasing.Normal), Value = "{{recordingyear}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_releasetype", StringCasing.Normal), Value = "{{releasetype}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_releaseyear", StringCasing.Normal), Value = "{{releaseyear}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_remix", StringCasing.Normal), Value = "{{remix}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_situation", StringCasing.Normal), Value = "{{situation}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_softwaresettings", StringCasing.Normal), Value = "{{softwaresettings}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_subtitle", StringCasing.Normal), Value = "{{subtitle}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_tempo", StringCasing.Normal), Value = "{{tempo}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_title", StringCasing.Normal), Value = "{{title}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_titlesortorder", StringCasing.Normal), Value = "{{title-so}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_totalcds", StringCasing.Normal), Value = "{{totalcds}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_totaltracks", StringCasing.Normal), Value = "{{totaltracks}}" },
    new MenuItem {Text = TranslationHelper.GetString("iterator", StringCasing.Normal), Value = "{{iterator}}" }
  };

  /// <summary>
  /// Shares the {{name}} token style with MenuItems, but its entries differ. It leaves out the -so
  /// sort-order tokens and the bitrate, encodingtype, filename, filenamenoext, owner, frequency,
  /// initialkey, partofseries, rating, releasetype and iterator tokens, and it adds
  /// {{featuredartist}}. Its custom1 to custom10 entries come last and use ColumnNames.Custom1 to
  /// Custom10 as labels instead of translation keys. Those labels are read once during static
  /// initialization, so a later change to what ColumnNames returns does not reach items already in
  /// this list. Like MenuItems, the collection is a single mutable instance shared through a
  /// readonly field.
  /// </summary>
  public static readonly ObservableCollection<MenuItem> MenuItemsFilenameToTag = new()
  {
    new MenuItem {Text = TranslationHelper.GetString("te_album", StringCasing.Normal), Value = "{{album}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_albumartist", StringCasing.Normal), Value = "{{albumartist}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_albumsubtitle", StringCasing.Normal), Value = "{{albumsubtitle}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_artist", StringCasing.Normal), Value = "{{artist}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_bandorch", StringCasing.Normal), Value = "{{bandorchestra}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_bpm", StringCasing.Normal), Value = "{{bpm}}" },
    new MenuItem {Text = TranslationHelper.GetString("CatalogNumber", StringCasing.Normal), Value = "{{catalognumber}}" },
    new MenuItem {Text = TranslationHelper.GetString("Comment", StringCasing.Normal), Value = "{{comment}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_composer", StringCasing.Normal), Value = "{{composer}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_conductor", StringCasing.Normal), Value = "{{conductor}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_copyright", StringCasing.Normal), Value = "{{copyright}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_currentcd", StringCasing.Normal), Value = "{{cd}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_currenttrack", StringCasing.Normal), Value = "{{track}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_encodedby", StringCasing.Normal), Value = "{{encodedby}}" },
    new MenuItem {Text = TranslationHelper.GetString("FeaturedArtist", StringCasing.Normal), Value = "{{featuredartist}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_genre", StringCasing.Normal), Value = "{{genre}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_isrc", StringCasing.Normal), Value = "{{isrc}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_label", StringCasing.Normal), Value = "{{label}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_language", StringCasing.Normal), Value = "{{language}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_lyricist", StringCasing.Normal), Value = "{{lyricist}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_media", StringCasing.Normal), Value = "{{media}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_mood", StringCasing.Normal), Value = "{{mood}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_orgartist", StringCasing.Normal), Value = "{{originalartist}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_orglyricist", StringCasing.Normal), Value = "{{originallyricist}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_orgtitle", StringCasing.Normal), Value = "{{originaltitle}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_preference", StringCasing.Normal), Value = "{{preference}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_produced", StringCasing.Normal), Value = "{{produced}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_recordingyear", StringCasing.Normal), Value = "{{recordingyear}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_releaseyear", StringCasing.Normal), Value = "{{releaseyear}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_remix", StringCasing.Normal), Value = "{{remix}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_situation", StringCasing.Normal), Value = "{{situation}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_softwaresettings", StringCasing.Normal), Value = "{{softwaresettings}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_subtitle", StringCasing.Normal), Value = "{{subtitle}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_tempo", StringCasing.Normal), Value = "{{tempo}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_title", StringCasing.Normal), Value = "{{title}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_totalcds", StringCasing.Normal), Value = "{{totalcds}}" },
    new MenuItem {Text = TranslationHelper.GetString("te_totaltracks", StringCasing.Normal), Value = "{{totaltracks}}" },
    new MenuItem {Text = ColumnNames.Custom1, Value = "{{custom1}}" },
    new MenuItem {Text = ColumnNames.Custom2, Value = "{{custom2}}" },
    new MenuItem {Text = ColumnNames.Custom3, Value = "{{custom3}}" },
    new MenuItem {Text = ColumnNames.Custom4, Value = "{{custom4}}" },
    new MenuItem {Text = ColumnNames.Custom5, Value = "{{custom5}}" },
    new MenuItem {Text = ColumnNames.Custom6, Value = "{{custom6}}" },
    new MenuItem {Text = ColumnNames.Custom7, Value = "{{custom7}}" },
    new MenuItem {Text = ColumnNames.Custom8, Value = "{{custom8}}" },
    new MenuItem {Text = ColumnNames.Custom9, Value = "{{custom9}}" },
    new MenuItem {Text = ColumnNames.Custom10, Value = "{{custom10}}" }
  };
}
