/*
 * Runs a biography pane: the control builds its own view model, subscribes it to events and makes
 * it the DataContext. The view model pushes new html back through RefreshBioAction, which the
 * control writes into Biography on the UI thread. Callers outside the control push html through
 * UpdateHtml, which shows that html first and then awaits the view model's own Update. Any failure
 * on either path leaves an empty biography. Mouse handlers pass clicks and double clicks on to the
 * view model's navigation and play command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.App.Helpers;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using Button = System.Windows.Controls.Button;
using ComboBox = System.Windows.Controls.ComboBox;
using UserControl = System.Windows.Controls.UserControl;
using Point = System.Windows.Point;
using ScrollViewer = System.Windows.Controls.ScrollViewer;
using TextBox = System.Windows.Controls.TextBox;

namespace Helium.App.UserControls.RightSidebar
{
    /// <summary>
    /// Interaction logic for BiographyPaneUserControl.xaml
    /// </summary>
    public partial class BiographyPaneUserControl : UserControl
    {

        private readonly BiographyPaneViewModel _viewModel = new BiographyPaneViewModel();

        public BiographyPaneUserControl()
        {
            InitializeComponent();
            // The view model is subscribed and given its refresh callback before it becomes the
            // DataContext, so bindings attach to an already wired model.
            _viewModel.SubscribeToEvents();
            _viewModel.RefreshBioAction += html =>
            {
                try
                {
                    GeneralAppHelpers.InvokeOnUiThread(() =>
                                                       {
                                                           _viewModel.Biography = html;
                                                       });
                }
                catch (Exception)
                {
                    GeneralAppHelpers.InvokeOnUiThread(() =>
                                                       {
                                                           _viewModel.Biography = string.Empty;
                                                       });
                }
            };
            DataContext = _viewModel;
        }

        /// <summary>
        /// Sets the html before awaiting Update, so the pane shows new content at once. If Update
        /// throws, the catch replaces that html with an empty string. For example,
        /// UpdateHtml("&lt;p&gt;x&lt;/p&gt;", true) shows the paragraph, and the pane ends blank if
        /// the update fails.
        /// </summary>
        public async Task UpdateHtml(string html, bool clearArtistIndex)
        {
            try
            {
                GeneralAppHelpers.InvokeOnUiThread(() =>
                                                   {
                                                       _viewModel.Biography = html;
                                                   });

                await _viewModel.Update(clearArtistIndex);
            }
            catch (Exception)
            {
                GeneralAppHelpers.InvokeOnUiThread(() =>
                                                   {
                                                       _viewModel.Biography = string.Empty;
                                                   });
            }
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _viewModel.NavigateToArtist();
        }

        private void ArtistTracksLb_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The as cast gives null when nothing is selected or the item is of another type, and
            // then the double click does nothing.
            var item = ArtistTracksLb.SelectedItem as ArtistTrackItem;

            if (item == null)
            {
                return;
            }

            _viewModel.PlayNowCommand.Execute(item);
        }
    }

}
