/*
 * Defines the placeholder tokens offered for external-application arguments and expands them for
 * one audio file. MenuItemsExtApps pairs each display label with a %token% value, and the edit
 * dialog's view model copies that list into its insert menu. ReplaceAllArgs loads a file's tags
 * and substitutes each tag token in an argument template. Text values pass through EscapeArgValue
 * first, so embedded double quotes and trailing backslashes keep Windows command-line quoting
 * intact. The file, directory, wait and refresh tokens appear in the menu, but ReplaceAllArgs
 * leaves them untouched.
 */
using Helium.App.Features.TagToFilename.Models;
using Helium.App.Helpers;
using ZalreLia.Abstractions.Structs;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;

namespace Helium.App.Dialogs
{
    public class ExtAppsMenuHelper
    {
        /// <summary>
        /// Built once, when the static field initializes, so the translated labels are looked up a
        /// single time. The Custom1–10 labels come from ColumnNames, and the last six labels are
        /// fixed English text. Each Value must match, character for character, a literal that
        /// ReplaceAllArgs searches for, because string.Replace compares ordinally and is
        /// case-sensitive. The collection is shared and mutable, so any change to it is seen by
        /// every menu built afterwards.
        /// </summary>
        public static readonly ObservableCollection<MenuItem> MenuItemsExtApps = new ObservableCollection<MenuItem>()
        {
            new MenuItem() { Text = TranslationHelper.GetString("te_album"), Value = "%album%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_albumartist"), Value = "%albumartist%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_albumsubtitle"), Value = "%albumsubtitle%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_artist"), Value = "%artist%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_bandorch"), Value = "%bandorchestra%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_bpm"), Value = "%bpm%"},
            new MenuItem() { Text = TranslationHelper.GetString("CatalogNumber"), Value = "%catalognumber%"},
            new MenuItem() { Text = TranslationHelper.GetString("Comment"), Value = "%comment%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_composer"), Value = "%composer%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_conductor"), Value = "%conductor%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_copyright"), Value = "%copyright%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_currentcd"), Value = "%cd%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_currenttrack"), Value = "%track%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_encodedby"), Value = "%encodedby%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_genre"), Value = "%genre%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_isrc"), Value = "%isrc%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_label"), Value = "%label%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_language"), Value = "%language%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_lyricist"), Value = "%lyricist%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_media"), Value = "%media%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_mood"), Value = "%mood%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_orgartist"), Value = "%originalartist%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_orglyricist"), Value = "%originallyricist%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_orgtitle"), Value = "%originaltitle%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_preference"), Value = "%preference%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_produced"), Value = "%produced%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_recordingyear"), Value = "%recordingyear%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_releaseyear"), Value = "%releaseyear%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_remix"), Value = "%remix%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_situation"), Value = "%situation%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_softwaresettings"), Value = "%softwaresettings%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_subtitle"), Value = "%subtitle%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_tempo"), Value = "%tempo%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_title"), Value = "%title%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_totalcds"), Value = "%totalcds%"},
            new MenuItem() { Text = TranslationHelper.GetString("te_totaltracks"), Value = "%totaltracks%"},
            new MenuItem() { Text = ColumnNames.Custom1, Value = "%custom1%"},
            new MenuItem() { Text = ColumnNames.Custom2, Value = "%custom2%"},
            new MenuItem() { Text = ColumnNames.Custom3, Value = "%custom3%"},
            new MenuItem() { Text = ColumnNames.Custom4, Value = "%custom4%"},
            new MenuItem() { Text = ColumnNames.Custom5, Value = "%custom5%"},
            new MenuItem() { Text = ColumnNames.Custom6, Value = "%custom6%"},
            new MenuItem() { Text = ColumnNames.Custom7, Value = "%custom7%"},
            new MenuItem() { Text = ColumnNames.Custom8, Value = "%custom8%"},
            new MenuItem() { Text = ColumnNames.Custom9, Value = "%custom9%"},
            new MenuItem() { Text = ColumnNames.Custom10, Value = "%custom10%"},

            new MenuItem() { Text = "Full filename", Value = "%fullfilename%"},
            new MenuItem() { Text = "Filename", Value = "%filename%"},
            new MenuItem() { Text = "Directory", Value = "%directory%"},
            new MenuItem() { Text = "Files", Value = "%files%"},

            new MenuItem() { Text = "Wait", Value = "%wait%"},
            new MenuItem() { Text = "Refresh", Value = "%refresh%"}
        };

        /// <summary>
        /// Returns sourceArgs with every tag token replaced by the matching value from the file at
        /// filename. Each occurrence is replaced, and only the exact lowercase spelling matches, so
        /// %Title% stays as typed. Example: the template -t "%title%" -n %track% for a file titled
        /// My "Song" with track 3 gives -t "My \"Song\"" -n 3.
        /// </summary>
        public static string ReplaceAllArgs(string filename, string sourceArgs)
        {
            // A fresh instance is created and loaded on every call, and nothing is kept between
            // calls. Expanding the template for many files therefore repeats the load for each
            // file.
            var audiofile = AudioFileFactory.GetInstance(false);
            audiofile.LoadFile(filename, false);
            // The replacements run in sequence on the same growing string, so text inserted by an
            // earlier line is searched by the later ones: an album value containing %title% would
            // itself be expanded. No token occurs inside another, because each is closed by %. For
            // example, %album% does not match inside %albumartist%, and %custom1% does not match
            // inside %custom10%, so the order of these lines does not change how the template's
            // own tokens are matched.
            sourceArgs = sourceArgs.Replace("%album%", EscapeArgValue(audiofile.Album));
            sourceArgs = sourceArgs.Replace("%albumartist%", EscapeArgValue(audiofile.AlbumArtist));
            sourceArgs = sourceArgs.Replace("%albumsubtitle%", EscapeArgValue(audiofile.AlbumSubtitle));
            sourceArgs = sourceArgs.Replace("%artist%", EscapeArgValue(audiofile.Artist));
            sourceArgs = sourceArgs.Replace("%bandorchestra%", EscapeArgValue(audiofile.BandOrchestra));
            sourceArgs = sourceArgs.Replace("%bpm%", EscapeArgValue(audiofile.Bpm));
            sourceArgs = sourceArgs.Replace("%catalognumber%", EscapeArgValue(audiofile.CatalogNumber));
            sourceArgs = sourceArgs.Replace("%comment%", EscapeArgValue(audiofile.Comment));
            sourceArgs = sourceArgs.Replace("%composer%", EscapeArgValue(audiofile.Composer));
            sourceArgs = sourceArgs.Replace("%conductor%", EscapeArgValue(audiofile.Conductor));
            sourceArgs = sourceArgs.Replace("%copyright%", EscapeArgValue(audiofile.Copyright));
            // CD and track numbers are converted with ToString and are not passed through
            // EscapeArgValue, unlike the text fields.
            sourceArgs = sourceArgs.Replace("%cd%", audiofile.CurrentCd.ToString());
            sourceArgs = sourceArgs.Replace("%track%", audiofile.CurrentTrack.ToString());
            sourceArgs = sourceArgs.Replace("%encodedby%", EscapeArgValue(audiofile.EncodedBy));
            sourceArgs = sourceArgs.Replace("%genre%", EscapeArgValue(audiofile.Genre));
            sourceArgs = sourceArgs.Replace("%isrc%", EscapeArgValue(audiofile.ISRC));
            // The %label% token is filled from the Publisher field.
            sourceArgs = sourceArgs.Replace("%label%", EscapeArgValue(audiofile.Publisher));
            sourceArgs = sourceArgs.Replace("%language%", EscapeArgValue(audiofile.Language));
            sourceArgs = sourceArgs.Replace("%lyricist%", EscapeArgValue(audiofile.Lyricist));
            sourceArgs = sourceArgs.Replace("%media%", EscapeArgValue(audiofile.Media));
            sourceArgs = sourceArgs.Replace("%mood%", EscapeArgValue(audiofile.Mood));
            sourceArgs = sourceArgs.Replace("%originalartist%", EscapeArgValue(audiofile.OriginalArtist));
            sourceArgs = sourceArgs.Replace("%originallyricist%", EscapeArgValue(audiofile.OriginalLyricist));
            sourceArgs = sourceArgs.Replace("%originaltitle%", EscapeArgValue(audiofile.OriginalTitle));
            sourceArgs = sourceArgs.Replace("%preference%", EscapeArgValue(audiofile.Preference));
            sourceArgs = sourceArgs.Replace("%produced%", EscapeArgValue(audiofile.ProducedNotice));
            // Only the Year component of each date is inserted, converted with ToString and not
            // escaped; the rest of the date is dropped.
            sourceArgs = sourceArgs.Replace("%recordingyear%", audiofile.RecordingDate.Year.ToString());
            sourceArgs = sourceArgs.Replace("%releaseyear%", audiofile.ReleaseDate.Year.ToString());
            sourceArgs = sourceArgs.Replace("%remix%", EscapeArgValue(audiofile.Remix));
            sourceArgs = sourceArgs.Replace("%situation%", EscapeArgValue(audiofile.Situation));
            sourceArgs = sourceArgs.Replace("%softwaresettings%", EscapeArgValue(audiofile.SoftwareSettings));
            sourceArgs = sourceArgs.Replace("%subtitle%", EscapeArgValue(audiofile.Subtitle));
            sourceArgs = sourceArgs.Replace("%tempo%", EscapeArgValue(audiofile.Tempo));
            sourceArgs = sourceArgs.Replace("%title%", EscapeArgValue(audiofile.Title));
            sourceArgs = sourceArgs.Replace("%totalcds%", audiofile.TotalCds.ToString());
            sourceArgs = sourceArgs.Replace("%totaltracks%", audiofile.TotalTracks.ToString());
            // The ten custom tokens map by position to CustomTagField1 through CustomTagField10,
            // whatever labels ColumnNames gives them in the menu.
            sourceArgs = sourceArgs.Replace("%custom1%", EscapeArgValue(audiofile.CustomTagField1));
            sourceArgs = sourceArgs.Replace("%custom2%", EscapeArgValue(audiofile.CustomTagField2));
            sourceArgs = sourceArgs.Replace("%custom3%", EscapeArgValue(audiofile.CustomTagField3));
            sourceArgs = sourceArgs.Replace("%custom4%", EscapeArgValue(audiofile.CustomTagField4));
            sourceArgs = sourceArgs.Replace("%custom5%", EscapeArgValue(audiofile.CustomTagField5));
            sourceArgs = sourceArgs.Replace("%custom6%", EscapeArgValue(audiofile.CustomTagField6));
            sourceArgs = sourceArgs.Replace("%custom7%", EscapeArgValue(audiofile.CustomTagField7));
            sourceArgs = sourceArgs.Replace("%custom8%", EscapeArgValue(audiofile.CustomTagField8));
            sourceArgs = sourceArgs.Replace("%custom9%", EscapeArgValue(audiofile.CustomTagField9));
            sourceArgs = sourceArgs.Replace("%custom10%", EscapeArgValue(audiofile.CustomTagField10));
            // The result still holds %fullfilename%, %filename%, %directory%, %files%, %wait%,
            // %refresh% and any unknown %...% text, which reach the caller unchanged.
            return sourceArgs;
        }

        /// <summary>
        /// Escapes double quotes so they survive Windows command-line parsing as literal
        /// characters. A run of n backslashes before a quote becomes 2n backslashes followed by \".
        /// For example, a"b becomes a\"b, and a\"b (one backslash) becomes a\\\"b. A run of
        /// backslashes at the end is doubled too, so it cannot escape a closing quote around the
        /// placeholder. Other backslashes are left as they are, because the parser keeps them literally. Null
        /// and empty input are returned unchanged. A null passed to string.Replace removes the
        /// placeholder.
        /// </summary>
        private static string EscapeArgValue(string value)
        {
            // The pattern matches only a run of backslashes that ends at a double quote or at the
            // end of the string; backslashes followed by any other character never match. Example:
            // C:\dir\ becomes C:\dir\\, because only the final run reaches the end and the inner
            // backslash stays single. A value with no quotes and no trailing backslash matches
            // only an empty run at the end, and comes back unchanged.
            if (string.IsNullOrEmpty(value))
                return value;

            // Double quotes in a tag value are kept as literal characters of the argument
            return Regex.Replace(value, "(\\\\*)(\"|\\z)", m => m.Groups[1].Value + m.Groups[1].Value + (m.Groups[2].Value.Length > 0 ? "\\\"" : ""));
        }
    }
}
