/*
 * Hosts an embedded artist-edit control in a dialog window and forwards population, picture
 * results and closing to it. On load the window initialises the control and wires its close action
 * so the dialog ends with a true result. Cancel asks the control's view model to restore its data
 * before closing. Each time the download drop-down opens, a new context menu is built with an
 * all-plugins entry, then one entry per plugin that supports artist information, then, in some
 * picture download modes, one entry per artist-info script. Choosing a script fetches artist info
 * through the tag downloader engine resolved in the constructor and hands the result to the view
 * model.
 */
using Helium.App.Features.EditArtist;
using Helium.App.Features.TagDownloader;
using Helium.App.Infrastructure.Bootstrapper;
using BrateRix.Abstractions.Entities;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.PluginEngines.DownloadPlugins.Interfaces;
using Helium.Downloading;
using Telerik.Windows.Controls;

namespace Helium.App.Features.EditArtist
{
    /// <summary>
    ///     Interaction logic for NewEditArtistWindow.xaml
    /// </summary>
    public partial class NewEditArtistWindow
    {
        /// <summary>
        /// Resolved once in the constructor and used both to list artist-info scripts and to run
        /// the chosen one.
        /// </summary>
        private ITagDownloaderEngine DownloaderEngine { get; init; }

        public NewEditArtistWindow()
        {
            InitializeComponent();
            DownloaderEngine = ServiceLocator.Instance.Resolve<ITagDownloaderEngine>();
            // Makes the application's main window the owner of this dialog.
            Owner = (ContentControl)Application.Current.MainWindow;
        }

        public string SelectedPicture => EmbeddedArtistEditUserControl.ViewModel.SelectedPicture;

        public string ResultingImage => EmbeddedArtistEditUserControl.ViewModel.ResultingImage;

        /// <summary>
        /// Forwards to the embedded control; the window itself keeps no artist state.
        /// </summary>
        public async Task Populate(int artistId)
        {
            await EmbeddedArtistEditUserControl.Populate(artistId);
        }
        
        private void EditArtistWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            EmbeddedArtistEditUserControl.Init(null);
            
            // When the embedded control signals it is done, the dialog ends with a true result,
            // which lets a caller of ShowDialog tell a finished edit from a cancel.
            EmbeddedArtistEditUserControl.CloseAction += () =>
            {
                DialogResult = true;
                Close();
            };
            // Bindings in the window then read the same view model as the embedded control.
            DataContext = EmbeddedArtistEditUserControl.ViewModel;
        }
        
        /// <summary>
        /// Closes the drop-down button that contains the clicked menu item; if the item has no such
        /// parent, nothing happens.
        /// </summary>
        private void DDButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            var b = e.Source as RadMenuItem;
            var menuButton = b.ParentOfType<RadDropDownButton>();
            if (menuButton == null)
            {
                return;
            }
            menuButton.IsOpen = false;
        }

        private void CancelButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // A failure while restoring is only logged, so the window closes either way.
                EmbeddedArtistEditUserControl.ViewModel.RestoreData();
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.Log.Warning("CancelButtonBase_OnClick: " + ex.Message);
            }

            Close();
        }
   
        private void DownloadButton_DropDownOpening(object sender, RoutedEventArgs e)
        {
            // A fresh menu is built on every opening, so the plugin and script entries match the
            // state at that moment; StaysOpen false lets it close on an outside click.
            var ctx = new RadContextMenu
            {
                StaysOpen = false
            };

            var mi = new RadMenuItem
            {
                Header = TranslationHelper.GetString("AllPlugins", StringCasing.Normal),
                Tag = 0
            };

            // Tag 0 marks the all-plugins entry, which runs the view model's general download
            // command.
            mi.Click += (_, _) =>
            {
                EmbeddedArtistEditUserControl.ViewModel.DownloadInfoCommand.Execute(null);
            };

            ctx.Items.Add(mi);

            // Plugins come before scripts. Each helper adds its own separator ahead of its group
            // and returns the last item it added, or the item it was given if it added none.
            mi = AddPluginsToContextMenu(ctx, mi);
            AddScriptsToContextMenu(ctx, mi);

            DownloadButton.DropDownContent = ctx;
        }
        
        private RadMenuItem AddPluginsToContextMenu(RadContextMenu ctx, RadMenuItem mi)
        {
            var engine = ServiceLocator.Instance.HeliumDownloadPluginEngine;
            // Counts every plugin, supported or not, so a tag is the plugin's 1-based position in
            // AvailablePlugins: with A (supports artist info), B (does not) and C (supports), A
            // gets tag 1 and C gets tag 3.
            var cntr = 1;

            // The separator and the group are added only when at least one plugin supports artist
            // information.
            if (engine.AvailablePlugins.Any(x => x.SupportsArtistInformation))
            {
                ctx.Items.Add(new RadMenuSeparatorItem());
               
                foreach (var plugin in engine.AvailablePlugins)
                {
                    if (plugin.SupportsArtistInformation)
                    {
                        mi = new RadMenuItem
                        {
                            Header = plugin.PluginName,
                            Tag = cntr
                        };

                        // The foreach variable is fresh on each pass, so each item's handler
                        // downloads with its own plugin's name.
                        mi.Click += (_, _) =>
                        {
                            EmbeddedArtistEditUserControl.ViewModel.DownloadUsingSpecificPlugin(plugin.PluginName);
                        };

                        ctx.Items.Add(mi);
                    }

                    cntr++;
                }
            }

            return mi;
        }

        private RadMenuItem AddScriptsToContextMenu(RadContextMenu ctx, RadMenuItem mi)
        {
            // Scripts are offered only when the picture download mode is the plugin mode or the
            // all mode.
            // Modes 0 and 2, as the artist details page and the picture manager read them.
            // Scripts are offered only when the picture download mode runs scripts: 0 (plugins and
            // scripts) or 2 (scripts only), as the options page sets it.
            if (HeliumGlobal.Instance.PictureDownloadMode != 0 &&
                HeliumGlobal.Instance.PictureDownloadMode != 2)
            {
                return mi;
            }   
            
            // Each key becomes an item's tag and is later passed back as the script name; each
            // value is shown as the item's header.
            var scripts = DownloaderEngine.GetAllScripts(ScriptType.ScriptTypeArtistInfo, false);

            // With no scripts, no separator is added either.
            if (scripts.Count == 0)
            {
                return mi;
            }
            {
                ctx.Items.Add(new RadMenuSeparatorItem());

                foreach (var key in scripts.Keys)
                {
                    mi = new RadMenuItem
                    {
                        Header = scripts[key],
                        Tag = key
                    };
                    // All script items share one handler, which tells them apart by Tag.
                    mi.Click += DownloadInfoWithScript_OnClick;
                    ctx.Items.Add(mi);
                }
            }

            return mi;
        }

        private void DownloadButton_DropDownClosed(object sender, RoutedEventArgs e)
        {
        }

        private async void DownloadInfoWithScript_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var artistName = EmbeddedArtistEditUserControl.ViewModel.Artist.ArtistName;
                // The tag holds the script key stored when the menu was built.
                var scriptName = (string)((RadMenuItem)sender).Tag;

                // The payload carries the artist name currently in the view model; a null result
                // leaves the view model untouched.
                var artistInfo = DownloaderEngine.GetArtistInfo(new ArtistInfoPayload(artistName, false), scriptName);
                if (artistInfo != null)
                {
                    await EmbeddedArtistEditUserControl.ViewModel.SetDownloadedDataAsync(artistInfo);
                }
            }
            catch (Exception ex)
            {
                // Being an async void handler, it has to catch errors itself; they are logged as
                // warnings.
                ServiceLocator.Instance.Log.Warning("DownloadInfoWithScript_OnClick: " + ex.Message);
            }
        }
    }
}
