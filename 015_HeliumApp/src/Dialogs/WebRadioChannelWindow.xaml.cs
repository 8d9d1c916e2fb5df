/*
 * Edits a web radio channel's title and URL in a modal dialog, optionally filling both from the
 * first entry of a .pls, .m3u or .m3u8 playlist. EditWebRadioChannel prefills the fields from an
 * existing channel and shows the window. On OK it returns a new WebRadioChannel that keeps the
 * existing Id, or 0 for a new channel. A .pls path that starts with "http" is downloaded rather
 * than read from disk. If its first entry is itself a .pls URL, that playlist is loaded instead.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Models.Classes;
using Helium.App.UserControls;

namespace Helium.App.Dialogs
{
    /// <summary>
    /// Interaction logic for WebRadioChannelWindow.xaml
    /// </summary>
    public partial class WebRadioChannelWindow : ImBaseWindow
    {
        public WebRadioChannelWindow()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }

        public static (bool Result, WebRadioChannel Data) EditWebRadioChannel(WebRadioChannel? channel)
        {
            var w = new WebRadioChannelWindow();
            // A null channel means a new one, and the fields start empty.
            if (channel != null)
            {
                w.tbUrl.Text = channel.Url;
                w.tbTitle.Text = channel.Title;
            }
            w.ShowDialog();

            if (w.DialogResult == true)
                return (true, new WebRadioChannel
                {
                    Title = w.tbTitle.Text,
                    Url = w.tbUrl.Text,
                    // Reuse existing id if the channel is an existing channel
                    Id = channel?.Id ?? 0
                });

            // On cancel the returned channel is a blank instance, so callers must check Result.
            return (false, new WebRadioChannel());
        }

        #region Playlist stuff

        private async Task InternalLoadPlaylistAsync(string filename)
        {
            // The extension is lowercased so ".PLS" also matches, and any other extension leaves
            // the fields unchanged with no message.
            var ext = System.IO.Path.GetExtension(filename).ToLowerInvariant();

            if (ext == ".pls")
            {
                var pls = new PlsPlaylistReader();

                // This test ignores case and also covers https.
                if (filename.StartsWith("http", StringComparison.InvariantCultureIgnoreCase))
                {
                    await pls.LoadFromUrlAsync(filename);
                }
                else
                {
                    pls.LoadPlaylist(filename);
                }

                if (pls.Files.Count == 0)
                {
                    MessageBoxWindow.ShowMessage("No items found");
                    return;
                }

                if (pls.Files[0].StartsWith("http") && 
                    pls.Files[0].Contains(".pls", StringComparison.InvariantCultureIgnoreCase))
                {
                    await InternalLoadPlaylistAsync(pls.Files[0]);
                    return;
                }

                tbUrl.Text = pls.Files[0];
                // If the playlist has no titles, the title field is cleared.
                tbTitle.Text =  pls.Titles.Count > 0 ? pls.Titles[0] : string.Empty;
            }
            else if (ext == ".m3u" || ext == ".m3u8")
            {
                var m3U = new M3UPlaylistReader();
                // Unlike .pls, M3U playlists are always read through LoadPlaylist, even when the
                // path is a URL.
                m3U.LoadPlaylist(filename);

                if (m3U.Files.Count == 0)
                {
                    MessageBoxWindow.ShowMessage("No items found");
                    return;
                }
                
                tbUrl.Text = m3U.Files[0];
                tbTitle.Text = m3U.Titles.Count > 0 ? m3U.Titles[0] : string.Empty;
            }
        }

        /// <summary>
        /// This is async void because it is an event handler. Any exception from loading is
        /// caught here and shown as a message.
        /// </summary>
        private async void LoadPls_OnClick(object sender, RoutedEventArgs e)
        {
            if (GeneralToolHelpers.OpenFileDialogNew(
                    out var fileName,
                    title: "",
                    filter: "Playlists (*.pls, *.m3u, *.m3u8)|*.pls;*.m3u;*.m3u8",
                    defaultExt: ".pls")
               )
            {
               try
               {
                   await InternalLoadPlaylistAsync(fileName);
               }
               catch (Exception ex)
               {
                   MessageBoxWindow.ShowMessage(ex.Message);
               }
            }
        }

        #endregion Playlist stuff

        private void Ok_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            // Setting false explicitly makes EditWebRadioChannel take the cancel path.
            DialogResult = false;
            Close();
        }
    }
}
