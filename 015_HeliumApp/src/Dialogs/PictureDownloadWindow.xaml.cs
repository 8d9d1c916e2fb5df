/*
 * Runs a picture search for an album, artist or label and shows the found images in a list so the
 * user can pick one. The caller must call one of the parameter setters before the window loads,
 * because they fill the shared view model and the Discogs ids that the search reads. The loaded
 * handler then starts the search. Scripts run first, and their results are added directly. Plugins
 * follow, and their results arrive through callbacks that are marshalled to the UI thread.
 * Accepting the dialog sets DialogResult and leaves the choice in ResultingImage; every way of
 * leaving the dialog cancels any running search first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.App.Features.PictureDownload;
using Helium.App.Features.TagDownloader;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.PluginEngines.DownloadPlugins.Interfaces;
using Helium.App.UserControls;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.Downloading;
using BrateRix.Abstractions.Entities;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Helium.Models;

namespace Helium.App.Dialogs
{
    public partial class PictureDownloadWindow : ImBaseWindow
    {
        /// <summary>
        /// Exists only while a search runs. It is created in StartDownload and set back to null
        /// when the search ends, so StopDownload must tolerate null.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Serves as the DataContext. It holds the search fields bound to the UI and the Results
        /// collection that scripts and plugins append to.
        /// </summary>
        private readonly PictureDownloadVm _vm = new PictureDownloadVm();
        /// <summary>
        /// Looked up in SetAlbumParametersAsync and passed to the album script payload; it is null
        /// or empty when no release id was found.
        /// </summary>
        private string DiscogsReleaseId { get; set; }
        /// <summary>
        /// Filled in SetArtistParametersAsync and passed to the artist script payload.
        /// </summary>
        private string DiscogsArtistId { get; set; }

        public PictureDownloadWindow()
        {
            InitializeComponent();
            Owner = (ContentControl) Application.Current.MainWindow;
            DataContext = _vm;
        }

        public void CleanupData(string fileToKeep)
        {
            _vm.CleanupData(fileToKeep);
        }

        /// <summary>
        /// Casts the list's selection, so it is null when nothing is selected; callers check it
        /// before use.
        /// </summary>
        public PluginImage ResultingImage => (PluginImage) this.ListBox.SelectedItem;

        /// <summary>
        /// Builds the search text from the album. When DefaultToDiscogsIds is on and a release id
        /// exists, the artist field holds "id:&lt;id&gt;" instead of the name. For example, artist
        /// X with release id 123 gives "id:123", and with no id it gives X. OriginalArtist keeps
        /// the real name so the scripts can fall back to it when the field holds an id.
        /// </summary>
        public async Task SetAlbumParametersAsync(HeliumAlbum album)
        {
            _vm.DownloadMode = PictureDownloadMode.Album;
            (string barcode, string catno) =  ServiceLocator.Instance.AlbumViewBusiness.GetBarcodeAndCatNoForAlbum(album);
            this.DiscogsReleaseId = await GeneralAppHelpers.GetDiscogsReleaseId(album.AlbumId, true);
            _vm.DiscogsReleaseId = this.DiscogsReleaseId;
            _vm.OriginalArtist = album.AlbumArtist;
            string searchArtist = album.AlbumArtist;
            if (HeliumGlobal.Instance.DefaultToDiscogsIds)
            {
                searchArtist = string.IsNullOrEmpty(DiscogsReleaseId) ? album.AlbumArtist : $"id:{this.DiscogsReleaseId}";
            }
            _vm.Artist = searchArtist;
            _vm.Album = album.AlbumName;
            _vm.Barcode = barcode;
            _vm.CatalogNumber = catno;

            // Offers the alternative search keys (name, barcode, catalog number, Discogs id) in a
            // menu, which lets the user switch the search text.
            BuildAlbumsContextMenu(album, barcode, catno, DiscogsReleaseId);

            AlbumInfoGrid.Visibility = Visibility.Visible;
            ArtistInfoGrid.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// The artist-name item is always added. Each other item is added only when its value is
        /// non-empty, and its Tag carries the prefixed key ("bc:", "cat:", "id:") that
        /// DownloadUsingScripts and the plugins see in the artist field.
        /// </summary>
        private void BuildAlbumsContextMenu(HeliumAlbum album, string barcode, string catno, string discogsReleaseId)
        {
            // Clearing first keeps repeated setup calls from piling up duplicate items.
            TrackDetailsMenu.Items.Clear();
            var menuItem = new RadMenuItem {Header = album.AlbumArtist ?? "", Tag = album.AlbumArtist};
            menuItem.Click += PictureInput_Click;

            TrackDetailsMenu.Items.Add(menuItem);

            if (!string.IsNullOrEmpty(barcode))
            {
                menuItem = new RadMenuItem {Header = $"Barcode: {barcode}", Tag = $"bc:{barcode}"};
                menuItem.Click += PictureInput_Click;
                TrackDetailsMenu.Items.Add(menuItem);
            }

            if (!string.IsNullOrEmpty(catno))
            {
                menuItem = new RadMenuItem {Header = $"Catalog no: {catno}", Tag = $"cat:{catno}"};
                menuItem.Click += PictureInput_Click;
                TrackDetailsMenu.Items.Add(menuItem);
            }

            if (!string.IsNullOrEmpty(discogsReleaseId))
            {
                menuItem = new RadMenuItem {Header = $"DiscogsId: {discogsReleaseId}", Tag = $"id:{discogsReleaseId}"};
                menuItem.Click += PictureInput_Click;
                TrackDetailsMenu.Items.Add(menuItem);
            }
        }

        /// <summary>
        /// Only replaces the search text with the chosen item's Tag. A new search starts only when
        /// the user presses the search button or Enter.
        /// </summary>
        private void PictureInput_Click(object sender, RadRoutedEventArgs e)
        {
            if (sender is RadMenuItem rmi)
            {
                _vm.Artist = (string) rmi.Tag;
            }
        }

        /// <summary>
        /// Resolves the artist search text in two stages when DefaultToDiscogsIds is on. First
        /// ArtistIdSearch replaces the name, then a non-empty Discogs artist id overrides that. For
        /// example, ArtistIdSearch 55 with no Discogs id gives "id:55"; a Discogs id 77 gives
        /// "id:77". With the option off, the name is used as is.
        /// </summary>
        public async Task SetArtistParametersAsync(HeliumArtist artist)
        {
            _vm.DownloadMode = PictureDownloadMode.Artist;
            string searchArtist = artist.ArtistName;
            if (HeliumGlobal.Instance.DefaultToDiscogsIds)
            {
                searchArtist = string.IsNullOrEmpty(artist.ArtistIdSearch) ? artist.ArtistName : $"id:{artist.ArtistIdSearch}";
            }
            this.DiscogsArtistId = await GeneralAppHelpers.GetDiscogsArtistId(artist.ArtistId);
            if (HeliumGlobal.Instance.DefaultToDiscogsIds)
            {
                _vm.Artist = string.IsNullOrEmpty(DiscogsArtistId) ? searchArtist : $"id:{this.DiscogsArtistId}";
            }
            else
            {
                _vm.Artist = searchArtist;
            }

            _vm.DiscogsArtistId = this.DiscogsArtistId;
            _vm.OriginalArtist = artist.ArtistName;

            // Gives the artist menu only the name and, when present, the Discogs id.
            BuildArtistsContextMenu(artist, DiscogsArtistId);

            AlbumInfoGrid.Visibility = Visibility.Collapsed;
            ArtistInfoGrid.Visibility = Visibility.Visible;
            ArtistCaptionTb.Text = TranslationHelper.GetString("Artist");
        }
        /// <summary>
        /// Returns after the name item when there is no Discogs id, so the menu then has a single
        /// entry.
        /// </summary>
        private void BuildArtistsContextMenu(HeliumArtist artist, string discogsArtistId)
        {
            ArtistMenu.Items.Clear();
            var menuItem = new RadMenuItem { Header = artist.ArtistName ?? "", Tag = artist.ArtistName };
            menuItem.Click += PictureInput_Click;

            ArtistMenu.Items.Add(menuItem);

            if (string.IsNullOrEmpty(discogsArtistId))
            {
                return;
            }
            menuItem = new RadMenuItem { Header = $"DiscogsId: {discogsArtistId}", Tag = $"id:{discogsArtistId}" };
            menuItem.Click += PictureInput_Click;
            ArtistMenu.Items.Add(menuItem);
        }

        /// <summary>
        /// Label mode reuses the artist grid with a "Label" caption and builds no context menu. It
        /// needs no lookup, so unlike the other setters it is synchronous.
        /// </summary>
        public void SetParameters(HeliumLabel label)
        {
            _vm.DownloadMode = PictureDownloadMode.Label;
            _vm.Label = label.LabelName;
            AlbumInfoGrid.Visibility = Visibility.Collapsed;
            ArtistInfoGrid.Visibility = Visibility.Visible;
            ArtistCaptionTb.Text = TranslationHelper.GetString("Label");
        }

        /// <summary>
        /// Clears earlier results and gives this run a fresh token source. Cancellation is treated
        /// as a normal stop, and any other exception is only logged as a warning. Because every
        /// exception is caught, the reset below always runs.
        /// </summary>
        private async Task StartDownload()
        {
            _vm.IsDownloading = true;
            _vm.Results.Clear();
            _cts = new CancellationTokenSource();
            try
            {
                await InvokeDownload(_cts.Token);
            }
            catch (OperationCanceledException)
            {
                // User stopped - swallow
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.Log.Warning($"Error during picture download: {ex.Message}");
            }

            // With the source cleared, a StopDownload issued after the run has ended does nothing.
            _cts = null;
            _vm.IsDownloading = false;
        }


        /// <summary>
        /// The search starts as soon as the window loads, using the values set by the parameter
        /// setter.
        /// </summary>
        private async void PictureDownloadWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            GeneralAppHelpers.RestoreWindowState(this, this.GetType().Name);
            this.ListBox.Focus();
            await StartDownload();
        }

        private async Task InvokeDownload(CancellationToken ct)
        {
            // Scripts run first and synchronously on the UI thread, ignoring the token, so Stop
            // cannot interrupt them. Both and Scripts run them; the Scripts mode then returns
            // before any plugin runs.
            // The picture download mode of the options: 0 both, 1 plugins only, 2 scripts only.
            if (HeliumGlobal.Instance.PictureDownloadMode == 0
                || HeliumGlobal.Instance.PictureDownloadMode == 2)
            {
                DownloadUsingScripts();
            }

            if (HeliumGlobal.Instance.PictureDownloadMode == 2)
            {
                return;
            }

            // The three request objects are built from the current view-model fields, and only the
            // one matching DownloadMode is used.
            IHeliumDownloadPluginEngine heliumDownloadPluginEngine = ServiceLocator.Instance.HeliumDownloadPluginEngine;
            PluginAlbum pluginAlbumRequest = new PluginAlbum()
            {
                AlbumArtist = _vm.Artist, AlbumName = _vm.Album, Barcode = _vm.Barcode, CatalogNumber = _vm.CatalogNumber
            };
            PluginArtist pluginArtistRequest = new PluginArtist() {Name = _vm.Artist};
            PluginLabelInformation pluginLabelRequest = new PluginLabelInformation() {Name = _vm.Label};

            // An unknown mode yields an empty plugin list, so no plugin runs and the result panes
            // are still updated.
            var downloadPlugins = _vm.DownloadMode switch
            {
                PictureDownloadMode.Album => heliumDownloadPluginEngine.AllAlbumPicturePlugins,
                PictureDownloadMode.Artist => heliumDownloadPluginEngine.AllArtistPicturePlugins,
                PictureDownloadMode.Label => heliumDownloadPluginEngine.AllLabelPicturePlugins,
                _ => new List<IHeliumDownloadPlugin>()
            };

            foreach (var heliumDownloadPlugin in downloadPlugins)
            {
                ServiceLocator.Instance.Log.Warning($"--Use plugin: {heliumDownloadPlugin.PluginName}");
            }

            // Select with ToList starts every plugin task at once, so they run concurrently. Only
            // album plugins receive the token; artist and label plugins get
            // CancellationToken.None, so Stop does not reach them.
            var urlAwaited = _vm.DownloadMode switch
            {
                PictureDownloadMode.Album => downloadPlugins.Select(url => ProcessAlbumPlugin(url, pluginAlbumRequest, ct)).ToList(),
                PictureDownloadMode.Artist => downloadPlugins.Select(url => ProcessArtistPlugin(url, pluginArtistRequest)).ToList(),
                PictureDownloadMode.Label => downloadPlugins.Select(url => ProcessLabelPlugin(url, pluginLabelRequest)).ToList(),
                _ => null
            };
            if (urlAwaited != null)
            {
                var urlTasks = urlAwaited.ToList();
                // Awaiting the tasks one by one waits for all of them. The first task that faults
                // rethrows into StartDownload, and the tasks after it are then no longer awaited.
                foreach (Task task in urlTasks)
                {
                    await task;
                }
            }

            // Runs only after every plugin task has finished. In scripts-only mode the early
            // return skips this toggle.
            if (_vm.Results.Count == 0)
            {
                ListBox.Visibility = Visibility.Collapsed;
                NoResultsPane.Visibility = Visibility.Visible;
            }
            else
            {
                ListBox.Visibility = Visibility.Visible;
                NoResultsPane.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Drops null images but, unlike the artist and label paths, applies no size check. Each
        /// image is added on the UI thread and the list is refreshed per image.
        /// </summary>
        private async Task ProcessAlbumPlugin(IHeliumDownloadPlugin downloadPlugin, PluginAlbum input, CancellationToken ct)
        {
            await downloadPlugin.DownloadAlbumPicture(input, ct, image  =>
            {
                if (image != null)
                {
                    GeneralAppHelpers.InvokeOnUiThread(() =>
                    {
                        _vm.Results.Add(image);
                        this.ListBox.Items.Refresh();
                    });
                }
            }, "");
        }
        
        /// <summary>
        /// Keeps only images with positive width and height, so placeholder or failed results are
        /// not listed.
        /// </summary>
        private async Task ProcessArtistPlugin(IHeliumDownloadPlugin downloadPlugin, PluginArtist input)
        {
            await downloadPlugin.DownloadArtistPicture(input, CancellationToken.None, image =>
                {
                    if (image != null && image.Width > 0 && image.Height > 0)
                    {
                        GeneralAppHelpers.InvokeOnUiThread(() =>
                        {
                            _vm.Results.Add(image);
                            this.ListBox.Items.Refresh();
                        });
                    }
                }
            );
        }
        private async Task ProcessLabelPlugin(IHeliumDownloadPlugin downloadPlugin, PluginLabelInformation input)
        {
            await downloadPlugin.DownloadLabelPicture(input, CancellationToken.None, image =>
            {
                // Applies the same non-null and positive-size check as the artist path, written as
                // a property pattern.
                if (image is {Width: > 0, Height: > 0})
                {
                    GeneralAppHelpers.InvokeOnUiThread(() =>
                    {
                        _vm.Results.Add(image);
                        this.ListBox.Items.Refresh();
                    });
                }
            });
        }

        /// <summary>
        /// Runs every enabled script of the type matching the mode, one after another on the
        /// calling thread, so results are added without marshalling. Album searches can carry a
        /// "cat:" or "bc:" key in the artist field; for example, "cat:ABC" yields catno ABC and an
        /// empty barcode. An "id:" key is replaced by OriginalArtist so scripts get a real name.
        /// </summary>
        private void DownloadUsingScripts()
        {
            var engine = ServiceLocator.Instance.Resolve<ITagDownloaderEngine>();
            ScriptType scriptType = _vm.DownloadMode switch
            {
                PictureDownloadMode.Artist => ScriptType.ScriptTypeArtistPicture,
                PictureDownloadMode.Label => ScriptType.ScriptTypeLabelPicture,
                _ => ScriptType.ScriptTypeAlbumPicture
            };
            string catno = string.Empty;
            string barcode = string.Empty;
            if (_vm.DownloadMode == PictureDownloadMode.Album)
            {
                // Prefix checks ignore case under the current culture, and the prefix length is
                // cut off to leave only the value.
                catno = _vm.Artist.StartsWith("cat:", StringComparison.CurrentCultureIgnoreCase) ? _vm.Artist.Substring("cat:".Length) : string.Empty;
                barcode = _vm.Artist.StartsWith("bc:", StringComparison.CurrentCultureIgnoreCase) ? _vm.Artist.Substring("bc:".Length) : string.Empty;
            }

            string artist = _vm.Artist.StartsWith("id:", StringComparison.CurrentCultureIgnoreCase) ? _vm.OriginalArtist : _vm.Artist;
            // Built for every mode but only used in album mode.
            var payload = new AlbumPictureDownloadPayload(artist, _vm.Album, barcode, catno, DiscogsReleaseId);
            var scripts = engine.GetAllScripts(scriptType, true);

            // Each dictionary value is recorded on the images as FoundByPlugin, so the list shows
            // which script found them.
            foreach (string key in scripts.Keys)
            {
                List<AlbumPictureResult> results = _vm.DownloadMode switch
                {
                    PictureDownloadMode.Album => engine.GetAlbumPictures(payload, key),
                    PictureDownloadMode.Artist => engine.GetArtistPictures(new ArtistPictureDownloadPayload(artist, DiscogsArtistId), key),
                    PictureDownloadMode.Label => engine.GetLabelPictures(new LabelPictureDownloadPayload(_vm.Label), key),
                    _ => null
                };
                if (results != null)
                {
                    foreach (AlbumPictureResult picture in results)
                    {
                        // The thumbnail prefers SmallUrl and falls back to Url. LargeUrl becomes
                        // empty instead of null when Url is missing.
                        PluginImage image = new PluginImage
                        {
                            Filename = picture.SmallUrl ?? picture.Url,
                            LargeUrl = picture.Url ?? string.Empty,
                            FoundByPlugin = scripts[key],
                            Uri = picture.ResourceUrl
                        };
                        _vm.Results.Add(image);
                    }

                    // Refreshes once per script after its whole batch, rather than once per image.
                    this.ListBox.Items.Refresh();
                }
            }
        }
        /// <summary>
        /// Cancels only while a search runs. Scripts already finished, and plugins given
        /// CancellationToken.None, keep going regardless.
        /// </summary>
        private void StopDownload()
        {
            if (_vm.IsDownloading)
            {
                _cts?.Cancel();
            }
        }

        /// <summary>
        /// Clearing the results drops the selection, so OK is disabled before the running search is
        /// cancelled and a new one starts with the current search text.
        /// </summary>
        private async void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            this.OKButton.IsEnabled = false;
            StopDownload();
            await StartDownload();
        }

        /// <summary>
        /// Double-clicking a result accepts it, just like OK.
        /// </summary>
        private void ListBox_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ListBox.SelectedItem != null)
            {
                DialogResult = true;
                StopDownload();
                Close();
            }
        }

        /// <summary>
        /// Closes without setting DialogResult, so the caller sees the dialog as not accepted.
        /// </summary>
        private void CancelButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            StopDownload();
            Close();
        }

        /// <summary>
        /// OK is usable only while a result is selected.
        /// </summary>
        private void ListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.OKButton.IsEnabled = this.ListBox.SelectedItem != null;
        }

        private void OKButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (ListBox.SelectedItem != null)
            {
                DialogResult = true;
                StopDownload();
                Close();
            }
        }

        /// <summary>
        /// Saves window placement under the class name, the same key the loaded handler restores
        /// from.
        /// </summary>
        private void PictureDownloadWindow_OnPreviewClosed(object sender, WindowPreviewClosedEventArgs e)
        {
            GeneralAppHelpers.SaveWindowState(this, this.GetType().Name);
        }

        /// <summary>
        /// Enter in the list acts as OK, and does nothing when no result is selected.
        /// </summary>
        private void ListBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                OKButton_OnClick(this, new RoutedEventArgs());
            }
        }

        private void StopDownload_Click(object sender, RoutedEventArgs e)
        {
            StopDownload();
        }

        /// <summary>
        /// Enter in a search box restarts the search. The async void handler is called without
        /// awaiting, so this returns before the search finishes.
        /// </summary>
        private void AlbumTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ButtonBase_OnClick(this, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Opens the selected image's source page only when it has a non-empty Uri; scripts fill it
        /// from ResourceUrl.
        /// </summary>
        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.ResultingImage != null && !string.IsNullOrEmpty(this.ResultingImage.Uri))
            {
                GeneralAppHelpers.OpenUrl(this.ResultingImage.Uri);
            }
        }

        /// <summary>
        /// Opens the context menu attached to the clicked grid, placed at that grid.
        /// </summary>
        private void CogImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Grid cogImg = sender as Grid;
            RadContextMenu? menu = RadContextMenu.GetContextMenu(cogImg);
            menu.PlacementTarget = cogImg;
            menu.IsOpen = true;
        }
        
        private void TrackDetailsMenu_Opening(object sender, RadRoutedEventArgs e)
        {
        }
    }
}
