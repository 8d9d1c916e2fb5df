/*
 * Edits the stored lists of values kept for each tag field, such as titles or genres, and can
 * refill them from the database. The constructor builds field entries that pair a translated label
 * with a tag key, sorts them by label and binds them to the combo box. Picking an entry shows the
 * list stored under its tag in ContentDataSources.Instance.Data, one value per line. The save
 * button splits the text back into lines, replaces the list and persists it. The sync button
 * overwrites the lists with values read from database columns, and the sort button reorders only
 * the displayed text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.App.ContentDatasources;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Interfaces;
using Helium.Business;
using Helium.Core.Utils;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Options.Contents
{
    public partial class OptionsContentEditPage : Page, IOptionsPage
    {
        public string SearchContents { get; set; }

        /// <summary>
        /// Entries offered in the combo box; each Tag is the key used in
        /// ContentDataSources.Instance.Data and in the SyncFromDatabaseAsync calls, so the two sets
        /// of tag strings must match exactly for a field's list to load and sync.
        /// </summary>
        private readonly List<ContentHolder> _contentItems = new();

        public OptionsContentEditPage()
        {
            InitializeComponent();
            // The label comes from the translation lookup, while the tag is a fixed key; renaming
            // a tag here without changing the stored data and the sync mapping leaves that entry
            // showing nothing.
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Title"), Tag = "TE_TITLE" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Subtitle"), Tag = "TE_SUBTITLE" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Remix"), Tag = "TE_REMIX" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Album"), Tag = "TE_ALBUM" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("AlbumArtist"), Tag = "TE_ALBUMARTIST" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Genre"), Tag = "TE_GENRE" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Label"), Tag = "TE_LABEL" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Composer"), Tag = "TE_COMPOSER" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Copyright"), Tag = "TE_COPYRIGHT" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("BandOrchestra"), Tag = "TE_BANDORCH" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Conductor"), Tag = "TE_CONDUCTOR" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Grouping"), Tag = "TE_GROUPING" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Lyricist"), Tag = "TE_LYRICIST" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Produced"), Tag = "TE_PRODUCED" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Studio"), Tag = "TE_STUDIO" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("EncodedBy"), Tag = "TE_ENCODED_BY" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("SoftwareSettings"), Tag = "TE_SOFTWARESETTINGS" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("CatalogNumber"), Tag = "TE_CATALOGNUMBER" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Isrc"), Tag = "TE_ISRC" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("AlbumSubtitle"), Tag = "TE_ALBUMSUBTITLE" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Custom1"), Tag = "TE_CUSTOM1" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Custom2"), Tag = "TE_CUSTOM2" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Custom3"), Tag = "TE_CUSTOM3" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Custom4"), Tag = "TE_CUSTOM4" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Custom5"), Tag = "TE_CUSTOM5" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Custom6"), Tag = "TE_CUSTOM6" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Custom7"), Tag = "TE_CUSTOM7" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Custom8"), Tag = "TE_CUSTOM8" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Custom9"), Tag = "TE_CUSTOM9" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Custom10"), Tag = "TE_CUSTOM10" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("InitialKey"), Tag = "TE_INITIAL_KEY" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Mood"), Tag = "TE_MOOD" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Situation"), Tag = "TE_SITUATION" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Preference"), Tag = "TE_PREFERENCE" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Tempo"), Tag = "TE_TEMPO" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("PartOfSeries"), Tag = "TE_PARTOFSERIES" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Language"), Tag = "TE_LANGUAGE" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Media"), Tag = "TE_MEDIA" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("ArtistSortOrder"), Tag = "TE_ARTIST_SORT_ORDER" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("TitleSortOrder"), Tag = "TE_TITLE_SORT_ORDER" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("AlbumSortOrder"), Tag = "TE_ALBUM_SORT_ORDER" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("AlbumArtistSortOrder"), Tag = "TE_ALBUM_ARTIST_SORT_ORDER" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("OrgArtist"), Tag = "TE_ORG_ARTIST" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("OrgTitle"), Tag = "TE_ORG_TITLE" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("OrgLyricist"), Tag = "TE_ORG_LYRICIST" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("OrgFilename"), Tag = "TE_ORG_FILENAME" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("AlbumVersion"), Tag = "TE_ALBUM_VER" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("FileOwner"), Tag = "TE_FILE_OWNER" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Artist"), Tag = "TE_ARTIST" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("ArtistCommands"), Tag = "TE_COMMANDS" });
            _contentItems.Add(new ContentHolder { DisplayName = TranslationHelper.GetString("Comments"), Tag = "TE_SINGLECOMMENT" });
            // A readonly field may still be reassigned inside the constructor. Sorting by the
            // translated label makes the list order depend on the interface language, so the entry
            // at index 0 differs between languages.
            _contentItems = _contentItems.OrderBy(x => x.DisplayName).ToList();
            ComboBoxField.ItemsSource = _contentItems;
            // Selects whichever label sorts first rather than a fixed field.
            ComboBoxField.SelectedIndex = 0;
        }

        public static void Populate()
        {
        }

        public static void SaveSettings()
        {
        }

        /// <summary>
        /// Fills the text box with the selected tag's stored list, joined with Environment.NewLine,
        /// so ["Rock", "Pop"] shows as two lines.
        /// </summary>
        private void ComboBoxField_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Also reached from SyncFromDatabaseAsync with null sender and args; the handler reads
            // the combo box directly, so the arguments are never needed.
            if (ComboBoxField.SelectedItem == null)
            {
                return;
            }

            // Any exception from the lookup or the join is swallowed, and the text box then keeps
            // whatever text it showed before.
            try
            {
                string? tag = ((ContentHolder)ComboBoxField.SelectedItem).Tag;
                TbContent.Text = string.Join(Environment.NewLine, ContentDataSources.Instance.Data[tag!]);
            }
            catch
            {
                // do nothing
            }
        }

        /// <summary>
        /// Saves the text box back into the selected tag's list, one entry per line, replacing the
        /// whole stored list.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Requires a selected entry; with nothing selected this cast yields null and the Tag
            // access throws.
            string? tag = ((ContentHolder)ComboBoxField.SelectedItem).Tag;
            List<string> philips = new();
            using (StringReader reader = new(TbContent.Text))
            {
                // ReadLine returns null only at the end, so "a\r\nb\r\n" gives ["a", "b"] with no
                // empty entry for the trailing newline, while a blank line in the middle is kept
                // as an empty string. Empty text gives an empty list, which still replaces the
                // stored one.
                while (true)
                {
                    string? line = reader.ReadLine();
                    if (line == null)
                    {
                        break;
                    }

                    philips.Add(line);
                }
            }

            StoreDataByTag(tag!, philips);
        }

        /// <summary>
        /// Shared by manual saves and database sync: wraps the values in a new ObservableCollection
        /// under the tag and persists all content data on every call.
        /// </summary>
        private static void StoreDataByTag(string tag, List<string> data)
        {
            ContentDataSources.Instance.Data[tag] = new System.Collections.ObjectModel.ObservableCollection<string>(data);

            ContentDataSources.Instance.SaveData();
        }

        /// <summary>
        /// Resolves the connection properties, log and IFromGenerator from the service locator and
        /// builds a new business object on each call. It then stores whatever
        /// GetUniqueTableDataAsync returns for the column `field` of `table` under `tag`.
        /// </summary>
        private static async Task GetAndStoreDataFromDb(string tag, string table, string field)
        {
            var fromGenerator = ServiceLocator.Instance.Resolve<IFromGenerator>();
            var generalBusiness = GeneralBusiness.GeneralBusinessFactory(
                                                 ServiceLocator.Instance.Resolve<Abstractions.Interfaces.IConnectionProps>(),
                                                 ServiceLocator.Instance.Log, fromGenerator);
            var data = await generalBusiness.GetUniqueTableDataAsync(table, field);
            StoreDataByTag(tag, data);
        }

        /// <summary>
        /// Refreshes the stored lists from the database one field at a time. The calls are awaited
        /// in sequence, so an exception stops the remaining ones, while the lists already fetched
        /// stay saved because each call persists on its own.
        /// </summary>
        private async Task SyncFromDatabaseAsync()
        {
            // Shows the wait cursor across the whole application while the 48 sequential queries
            // run.
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // Tag names do not always match column names, for example TE_LABEL reads
                // publisher, TE_INITIAL_KEY reads tkey and TE_LANGUAGE reads lang. TE_ALBUM,
                // TE_ALBUMSUBTITLE, TE_ALBUM_SORT_ORDER, TE_ALBUM_ARTIST_SORT_ORDER and
                // TE_ALBUM_VER read tblalbums, and TE_ARTIST reads tblartists. TE_ORG_FILENAME and
                // TE_COMMANDS have no sync call, so they change only through manual saves.
                await GetAndStoreDataFromDb("TE_TITLE", "tblDetail", "title");
                await GetAndStoreDataFromDb("TE_SUBTITLE", "tblDetail", "subtitle");
                await GetAndStoreDataFromDb("TE_REMIX", "tblDetail", "remix");
                await GetAndStoreDataFromDb("TE_ALBUM", "tblalbums", "albumname");
                await GetAndStoreDataFromDb("TE_ALBUMARTIST", "tblDetail", "albumartist");
                await GetAndStoreDataFromDb("TE_GENRE", "tblDetail", "genre");
                await GetAndStoreDataFromDb("TE_LABEL", "tblDetail", "publisher");
                await GetAndStoreDataFromDb("TE_COMPOSER", "tblDetail", "composer");
                await GetAndStoreDataFromDb("TE_COPYRIGHT", "tblDetail", "copyright");
                await GetAndStoreDataFromDb("TE_BANDORCH", "tblDetail", "band_orch");
                await GetAndStoreDataFromDb("TE_CONDUCTOR", "tblDetail", "conductor");
                await GetAndStoreDataFromDb("TE_GROUPING", "tblDetail", "grouping");
                await GetAndStoreDataFromDb("TE_LYRICIST", "tblDetail", "lyricist");
                await GetAndStoreDataFromDb("TE_PRODUCED", "tblDetail", "produced");
                await GetAndStoreDataFromDb("TE_ENCODED_BY", "tblDetail", "encoded_by");
                await GetAndStoreDataFromDb("TE_SOFTWARESETTINGS", "tblDetail", "software_settings");
                await GetAndStoreDataFromDb("TE_CATALOGNUMBER", "tblDetail", "catalog_id");
                await GetAndStoreDataFromDb("TE_ISRC", "tblDetail", "isrc");
                await GetAndStoreDataFromDb("TE_ALBUMSUBTITLE", "tblalbums", "albumsubtitle");
                await GetAndStoreDataFromDb("TE_CUSTOM1", "tblDetail", "custom1");
                await GetAndStoreDataFromDb("TE_CUSTOM2", "tblDetail", "custom2");
                await GetAndStoreDataFromDb("TE_CUSTOM3", "tblDetail", "custom3");
                await GetAndStoreDataFromDb("TE_CUSTOM4", "tblDetail", "custom4");
                await GetAndStoreDataFromDb("TE_CUSTOM5", "tblDetail", "custom5");
                await GetAndStoreDataFromDb("TE_CUSTOM6", "tblDetail", "custom6");
                await GetAndStoreDataFromDb("TE_CUSTOM7", "tblDetail", "custom7");
                await GetAndStoreDataFromDb("TE_CUSTOM8", "tblDetail", "custom8");
                await GetAndStoreDataFromDb("TE_CUSTOM9", "tblDetail", "custom9");
                await GetAndStoreDataFromDb("TE_CUSTOM10", "tblDetail", "custom10");
                await GetAndStoreDataFromDb("TE_INITIAL_KEY", "tblDetail", "tkey");
                await GetAndStoreDataFromDb("TE_MOOD", "tblDetail", "mood");
                await GetAndStoreDataFromDb("TE_SITUATION", "tblDetail", "situation");
                await GetAndStoreDataFromDb("TE_PREFERENCE", "tblDetail", "preference");
                await GetAndStoreDataFromDb("TE_TEMPO", "tblDetail", "tempo");
                await GetAndStoreDataFromDb("TE_PARTOFSERIES", "tblDetail", "partofseries");
                await GetAndStoreDataFromDb("TE_LANGUAGE", "tblDetail", "lang");
                await GetAndStoreDataFromDb("TE_MEDIA", "tblDetail", "media");
                await GetAndStoreDataFromDb("TE_ARTIST_SORT_ORDER", "tblDetail", "artistsortorder");
                await GetAndStoreDataFromDb("TE_TITLE_SORT_ORDER", "tblDetail", "titlesortorder");
                await GetAndStoreDataFromDb("TE_ALBUM_SORT_ORDER", "tblalbums", "albumsortorder");
                await GetAndStoreDataFromDb("TE_ALBUM_ARTIST_SORT_ORDER", "tblalbums", "artistsortorder");
                await GetAndStoreDataFromDb("TE_ORG_ARTIST", "tblDetail", "org_artist");
                await GetAndStoreDataFromDb("TE_ORG_TITLE", "tblDetail", "org_title");
                await GetAndStoreDataFromDb("TE_ORG_LYRICIST", "tblDetail", "org_lyricist");
                await GetAndStoreDataFromDb("TE_ALBUM_VER", "tblalbums", "albumversion");
                await GetAndStoreDataFromDb("TE_FILE_OWNER", "tblDetail", "fileowner");
                await GetAndStoreDataFromDb("TE_ARTIST", "tblartists", "artistname");
                await GetAndStoreDataFromDb("TE_SINGLECOMMENT", "tblDetail", "comment");
            }
            finally
            {
                // Restores the normal cursor even when a query throws, so the wait cursor never
                // stays stuck.
                Mouse.OverrideCursor = null;
            }

            // Reached only when every query succeeded; reloads the text box so the current entry
            // shows its refreshed list.
            ComboBoxField_OnSelectionChanged(null, null);
        }

        /// <summary>
        /// An async void click handler has no caller that could observe a failure, so sync errors
        /// are caught here and logged with their message and stack trace.
        /// </summary>
        private async void SyncButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                await SyncFromDatabaseAsync();
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.Log.Error("Could not synchronize contents: " + ex.Message + ". st:" + ex.StackTrace);
            }
        }


        /// <summary>
        /// One combo box item: a translated label and the tag key it maps to.
        /// </summary>
        internal class ContentHolder
        {
            public string? DisplayName { get; set; }

            public string? Tag { get; set; }
        }

        /// <summary>
        /// Shows the stored list for the selected tag in sorted order. It sorts the stored data,
        /// not the text box, so unsaved edits in the box are replaced, and nothing is stored until
        /// the save button is used.
        /// </summary>
        private void SortButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            string? tag = ((ContentHolder)ComboBoxField.SelectedItem).Tag;
            // OrderBy with the default string comparer orders by the current culture, so ["b",
            // "a", "C"] becomes a, b, C.
            List<string> sortedData = ContentDataSources.Instance.Data[tag!].OrderBy(x => x).ToList();
            TbContent.Text = string.Join(Environment.NewLine, sortedData);
        }
    }
}
