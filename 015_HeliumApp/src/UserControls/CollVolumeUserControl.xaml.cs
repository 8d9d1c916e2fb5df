using System.Windows;
using System.Windows.Controls;

namespace Helium.App.UserControls
{
    /// <summary>
    ///     Interaction logic for CollVolumeUserControl.xaml
    /// </summary>
    public partial class CollVolumeUserControl : UserControl
    {
        #region Properties

        /// <summary>
        /// Display text built from the names of the checked volumes.
        /// </summary>
        public string SelectedVolumes => string.Join(",", _vm.SelectedItems);

        public string SelectedVolumeIds => string.Join(",", _vm.SelectedIds);
        #endregion

        #region Class Methods
        private readonly CollVolumeControlViewModel _vm = new();

        public CollVolumeUserControl()
        {
            InitializeComponent();
            DataContext = _vm;
        }

        private void UpdateUi()
        {
            // The summary text is refreshed by hand on each checkbox toggle, because SelectedItems
            // raises no change notification.
            ContentTb.Text = _vm.SelectedItems;
        }
        
        private void ToggleButton_OnChecked(object sender, RoutedEventArgs e)
        {
            UpdateUi();
        }

        private void ToggleButton_OnUnchecked(object sender, RoutedEventArgs e)
        {
            UpdateUi();
        }

        public void Reset()
        {
            _vm.Reset();
            UpdateUi();
        }

        /// <summary>
        /// Populate replaces the Collections instance. The tree keeps showing the old instance
        /// unless rebind is true.
        /// </summary>
        public void Populate(string selected, bool rebind = false)
        {
            _vm.Populate(selected);
            UpdateUi();

            if (rebind)
                RadTreeView.ItemsSource = _vm.Collections;
        }

        #endregion

        #region UI Events

        /// <summary>
        /// The tree is bound on Loaded to the Collections instance current at that moment.
        /// </summary>
        private void CollVolumeUserControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            RadTreeView.ItemsSource = _vm.Collections;
        }

        private void DropDownButton_DropDownOpened(object sender, RoutedEventArgs e)
        {
            
        }
        #endregion
    }
}
