/*
 * Shows a dialog that fills two panels from a pair of duplicate candidates, with a badge on the
 * one marked IsTarget. The user picks one to keep. Populate is private, so the window is only set
 * up through TrySelectTarget, which shows it modally and reads the choice back. Either Keep button
 * stores the chosen item in _result and sets DialogResult to true, while Cancel only closes.
 */
using Helium.App.Types;
using Helium.App.UserControls;
using System.Windows;

namespace Helium.App.Features.DuplicateArtistFinder
{
    /// <summary>
    /// Modal dialog that asks the user which of two duplicate artist candidates
    /// to keep.
    /// </summary>
    public partial class SelectMergeTargetWindow : ImBaseWindow
    {
        private DupeFinderArtistMatchItem? _itemA;
        private DupeFinderArtistMatchItem? _itemB;
        private DupeFinderArtistMatchItem? _result;

        public SelectMergeTargetWindow()
        {
            InitializeComponent();
            // Owning the window to the main window keeps the dialog above it while it is open.
            Owner = System.Windows.Application.Current.MainWindow;
        }

        private void Populate(DupeFinderArtistMatchItem itemA, DupeFinderArtistMatchItem itemB)
        {
            _itemA = itemA;
            _itemB = itemB;

            NameA.Text = itemA.ArtistName;
            CountryA.Text = itemA.Country;
            TracksA.Text = $"{itemA.TotalItems} tracks";
            // The "suggested" badge follows each item's own IsTarget flag, so both or neither
            // panel may show it.
            SuggestedBadgeA.Visibility = itemA.IsTarget ? Visibility.Visible : Visibility.Collapsed;

            NameB.Text = itemB.ArtistName;
            CountryB.Text = itemB.Country;
            TracksB.Text = $"{itemB.TotalItems} tracks";
            SuggestedBadgeB.Visibility = itemB.IsTarget ? Visibility.Visible : Visibility.Collapsed;
        }

        private void KeepA_OnClick(object sender, RoutedEventArgs e)
        {
            _result = _itemA;
            DialogResult = true;
            Close();
        }

        private void KeepB_OnClick(object sender, RoutedEventArgs e)
        {
            _result = _itemB;
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// DialogResult is left unset here, so TrySelectTarget sees it as not true and returns
        /// false. Closing with the window's close button behaves the same way.
        /// </summary>
        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Shows the dialog and returns true if the user made a selection.
        /// On success <paramref name="keep"/> holds the chosen item and
        /// <paramref name="remove"/> holds the other one.
        /// </summary>
        public static bool TrySelectTarget(
            DupeFinderArtistMatchItem itemA,
            DupeFinderArtistMatchItem itemB,
            out DupeFinderArtistMatchItem? keep,
            out DupeFinderArtistMatchItem? remove)
        {
            var window = new SelectMergeTargetWindow();
            window.Populate(itemA, itemB);
            window.ShowDialog();

            // Both checks are needed: a true DialogResult without a stored item still counts as no
            // selection.
            if (window.DialogResult == true && window._result != null)
            {
                keep = window._result;
                // The removed item is chosen by reference identity. If itemA and itemB are the
                // same object, keep and remove end up as that same object.
                remove = ReferenceEquals(keep, itemA) ? itemB : itemA;
                return true;
            }

            keep = null;
            remove = null;
            return false;
        }
    }
}
