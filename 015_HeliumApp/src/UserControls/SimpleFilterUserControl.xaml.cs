/*
 * Lets the user build a one-field filter by picking a field, then an operator, then one or two
 * values, and turns that into a LINQ expression string. Every selection handler and conversion
 * passes the named XAML elements to FilterHelpers, so this class only wires controls to it.
 * Current inputs become an AdvancedSearchFieldHolder, which either yields the expression for
 * ApplyFilterAction or is saved to and loaded from a JSON file. The volume selection lives in
 * CollVolumeUserControl and is shared through HeliumGlobal.Instance. A toggle button collapses or
 * expands five grid rows.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Helium.Abstractions.Types;
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.Types;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls
{
    /// <summary>
    /// Interaction logic for SimpleFilterUserControl.xaml
    /// </summary>
    public partial class SimpleFilterUserControl : UserControl
    {
        /// <summary>
        /// Stays false until the constructor's last steps, so the toggle handlers ignore Checked or
        /// Unchecked events raised before then, for example while InitializeComponent builds the
        /// XAML.
        /// </summary>
        private readonly bool _isInitialized;

        /// <summary>
        /// Receives the expression from FilterAsLinq, which is an empty string when only volumes
        /// are selected.
        /// </summary>
        public Action<string> ApplyFilterAction { get; set; }
        public Action ResetFilterAction { get; set; }

        /// <summary>
        /// True while the rows are expanded, false while they are collapsed.
        /// </summary>
        private bool IsCheckedState { get; set; }

        public SimpleFilterUserControl()
        {
            // Must run first, because the named combos below exist only after the XAML is loaded.
            InitializeComponent();
            FieldCombo.ItemsSource = SearchFieldTypes.SearchFieldsFilter;

            TextOperatorCombo.ItemsSource = SearchFieldTypes.TextualContentOperators;
            IntOperatorCombo.ItemsSource = SearchFieldTypes.NumericalContentOperators;
            BoolOperatorCombo.ItemsSource = SearchFieldTypes.BoolContentOperators;
            RatingOperatorCombo.ItemsSource = SearchFieldTypes.RatingContentOperators;
            ReleaseTypeOperatorCombo.ItemsSource = SearchFieldTypes.ReleaseTypeContentOperators;
            QualityOperatorCombo.ItemsSource = SearchFieldTypes.QualityContentOperators;
            LengthOperatorCombo.ItemsSource = SearchFieldTypes.LengthContentOperators;
            PopularityOperatorCombo.ItemsSource = SearchFieldTypes.PopularityContentOperators;
            FileTypeOperatorCombo.ItemsSource = SearchFieldTypes.FileTypeContentOperators; 
            DateOperatorCombo.ItemsSource = SearchFieldTypes.DateTypeOperatorsFilter;
            // Fills the fixed choice lists for the value combos and the dynamic date argument,
            // which have no ItemsSource set here.
            FilterHelpers.PopulateValueCombos(RatingValue1, RatingValue2, ReleaseTypeValue, QualityValue1, QualityValue2,
                PopularityValue1, PopularityValue2, FileTypeValue, DateDynamicArgument);

            _isInitialized = true;
            IsCheckedState = true;
        }

        /// <summary>
        /// Worked out anew on every read from the current field and operator selections.
        /// FilterAsLinq checks it before building any expression.
        /// </summary>
        private bool IsValid =>
            FilterHelpers.IsValid(
                FieldCombo,
                TextOperatorCombo,
                IntOperatorCombo,
                BoolOperatorCombo,
                RatingOperatorCombo,
                ReleaseTypeOperatorCombo,
                QualityOperatorCombo,
                LengthOperatorCombo,
                PopularityOperatorCombo,
                FileTypeOperatorCombo,
                DateOperatorCombo);

        private static void UpdateUi()
        {

        }

        /// <summary>
        /// Hands the field combo and every per-type content panel to the helper in one call, so a
        /// new field type needs its panel added here too.
        /// </summary>
        private void FieldCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FilterHelpers.FieldCombo_OnSelectionChanged(
                FieldCombo,
                TextContent,
                ValueContent,
                BoolContent,
                RatingContent,
                ReleaseTypeContent,
                QualityContent,
                LengthContent,
                PopularityContent,
                FileTypeContent,
                DateContent);
            UpdateUi();
        }

        private void TextOperatorCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FilterHelpers.TextOperatorCombo_OnSelectionChanged(TextOperatorCombo, TextParameter);
            UpdateUi();
        }

        private void IntOperatorCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The int, rating, quality, length and popularity handlers share one shape: an
            // operator combo, a first input, the separator between inputs, and a second input.
            FilterHelpers.IntOperatorCombo_OnSelectionChanged(IntOperatorCombo, IntParameter1, IntTextSepatator, IntParameter2);
            UpdateUi();
        }

        private void BoolOperatorCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Bool and release type have no helper call; only UpdateUi runs.
            UpdateUi();
        }

        private void RatingOperatorCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FilterHelpers.RatingOperatorCombo_OnSelectionChanged(
                RatingOperatorCombo,
                RatingValue1,
                RatingTextSepatator,
                RatingValue2);
            UpdateUi();
        }

        private void ReleaseTypeOperatorCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateUi();
        }

        private void QualityOperatorCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FilterHelpers.QualityOperatorCombo_OnSelectionChanged(
                QualityOperatorCombo,
                QualityValue1,
                QualityTextSepatator,
                QualityValue2);
            UpdateUi();
        }

        private void LengthOperatorCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FilterHelpers.LengthOperatorCombo_OnSelectionChanged(
                LengthOperatorCombo,
                LengthParam1,
                LengthTextSepatator,
                LengthParam2);
            UpdateUi();
        }

        private void PopularityOperatorCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FilterHelpers.PopularityOperatorCombo_OnSelectionChanged(
                PopularityOperatorCombo,
                PopularityValue1,
                PopularityTextSepatator,
                PopularityValue2);
            UpdateUi();
        }

        private void FileTypeOperatorCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FilterHelpers.FileTypeOperatorCombo_OnSelectionChanged(
                FileTypeOperatorCombo,
                FileTypeValue);
            UpdateUi();
        }

        private void DateOperatorCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The date helper also gets the dynamic argument and parameter, besides the two fixed
            // parameters and their separator.
            FilterHelpers.DateOperatorCombo_OnSelectionChanged(
                DateOperatorCombo,
                DateParameter1, 
                DateTextSepatator, 
                DateParameter2, 
                DateDynamicArgument, 
                DateDynamicParameter1);
            UpdateUi();
        }

        /// <summary>
        /// Each read builds a new holder from every input, so two reads give two separate objects.
        /// </summary>
        private AdvancedSearchFieldHolder ToHolder => FilterHelpers.ToHolder(
            FieldCombo,
            TextOperatorCombo,
            TextParameter,
            IntOperatorCombo,
            IntParameter1,
            IntParameter2,
            BoolOperatorCombo,
            RatingOperatorCombo,
            RatingValue1,
            RatingValue2,
            ReleaseTypeOperatorCombo,
            ReleaseTypeValue,
            QualityOperatorCombo,
            QualityValue1,
            QualityValue2,
            LengthOperatorCombo,
            LengthParam1,
            LengthParam2,
            PopularityOperatorCombo,
            PopularityValue1,
            PopularityValue2,
            FileTypeOperatorCombo,
            FileTypeValue,
            DateOperatorCombo,
            DateParameter1,
            DateParameter2,
            DateDynamicParameter1,
            DateDynamicArgument);

        private void SetDataFromHolder(AdvancedSearchFieldHolder data)
        {
            // Takes the same controls, in the same order, as ToHolder, so a holder saved from one
            // control can be loaded back into it.
            FilterHelpers.SetDataFromHolder(
                data,
                FieldCombo,
                TextOperatorCombo,
                TextParameter,
                IntOperatorCombo,
                IntParameter1,
                IntParameter2,
                BoolOperatorCombo,
                RatingOperatorCombo,
                RatingValue1,
                RatingValue2,
                ReleaseTypeOperatorCombo,
                ReleaseTypeValue,
                QualityOperatorCombo,
                QualityValue1,
                QualityValue2,
                LengthOperatorCombo,
                LengthParam1,
                LengthParam2,
                PopularityOperatorCombo,
                PopularityValue1,
                PopularityValue2,
                FileTypeOperatorCombo,
                FileTypeValue,
                DateOperatorCombo,
                DateParameter1,
                DateParameter2,
                DateDynamicParameter1,
                DateDynamicArgument);
        }

        private void FileTypeValue_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Returns an empty string rather than null when the selections are not valid, so callers
        /// only need string.IsNullOrEmpty.
        /// </summary>
        private string FilterAsLinq => IsValid
            ? ToHolder.ToLinqExpression
            : string.Empty;

        public void SaveFilter(string filename)
        {
            var holder = ToHolder;
            // Only the holder is written, and File.WriteAllText replaces any file already at that
            // path.
            var jsonString = System.Text.Json.JsonSerializer.Serialize(holder);
            System.IO.File.WriteAllText(filename, jsonString);
            // The volume selection is kept in HeliumGlobal, not in the file, so it persists apart
            // from the field filter.
            HeliumGlobal.Instance.MusicExplorerVolumeFilter = CollVolumeUserControl.SelectedVolumeIds;
        }


        public void LoadFilter(string filename)
        {
            // Runs before the file check, so volumes are restored even when no filter file exists.
            // In that case the method returns, leaving the field inputs and global expressions as
            // they were.
            CollVolumeUserControl.Populate(HeliumGlobal.Instance.MusicExplorerVolumeFilter, false);
            if(!System.IO.File.Exists(filename)) return;

            var jsonString = System.IO.File.ReadAllText(filename);
            var holder  = System.Text.Json.JsonSerializer.Deserialize<AdvancedSearchFieldHolder>(jsonString);
            SetDataFromHolder(holder);
            // Set the filter expression.
            HeliumGlobal.Instance.ActiveMeFilter = FilterAsLinq;
            // Reads FilterAsLinq a second time, which builds another holder. It gives the same
            // string because no input changed in between; with invalid selections both targets get
            // an empty string.
            NodeFilter.MusicExplorerFilterExpr = FilterAsLinq;
        }

        /// <summary>Applies the filter as the Apply button does (pages call it after restoring a filter).</summary>
        public void ApplyFilter() => ApplyFilter_OnClick(this, null);

        /// <summary>Clears the filter as the Reset button does.</summary>
        public void ResetFilter() => ResetFilter_OnClick(this, null);

        /// <summary>Shows the collections and volumes again after they changed, keeping the selection.</summary>
        public void RefreshCollections() => CollVolumeUserControl.Populate(CollVolumeUserControl.SelectedVolumeIds, false);

        /// <summary>The checked volumes' ids, comma-separated.</summary>
        public string SelectedVolumeIds => CollVolumeUserControl.SelectedVolumeIds;

        private void ApplyFilter_OnClick(object sender, RoutedEventArgs e)
        {
            var linq = FilterAsLinq;
            // The action fires when either part is set. With an invalid field but volumes "3,7",
            // the action gets "" and the volume filter still applies. With both empty, nothing is
            // invoked.
            if (!string.IsNullOrEmpty(linq) || 
                !string.IsNullOrEmpty(CollVolumeUserControl.SelectedVolumeIds))
            {
                ApplyFilterAction?.Invoke(linq);
            }
        }

        private void ResetFilter_OnClick(object sender, RoutedEventArgs e)
        {
            // Clears the volumes and the field selection before the callback, so the callback sees
            // the control already reset. Setting SelectedIndex to -1 raises SelectionChanged,
            // which runs the field handler. Operator and value inputs are not cleared here.
            CollVolumeUserControl.Reset();
            FieldCombo.SelectedIndex = -1;
            ResetFilterAction?.Invoke();
        }

        private void ToggleButton_OnChecked(object sender, RoutedEventArgs e)
        {
            if (!_isInitialized) return;
            IsCheckedState = true;

            if (ToggleImage != null)
                ToggleImage.Source = new BitmapImage(new Uri("/Images/circle-up.png", UriKind.RelativeOrAbsolute));

            // Auto lets each of the five rows take its content's height again after a collapse set
            // it to zero.
            Rd1.Height = GridLength.Auto;
            Rd2.Height = GridLength.Auto;
            Rd3.Height = GridLength.Auto;
            Rd4.Height = GridLength.Auto;
            Rd5.Height = GridLength.Auto;
        }

        private void ToggleButton_OnUnchecked(object sender, RoutedEventArgs e)
        {
            if (!_isInitialized) return;
            IsCheckedState = false;

            if (ToggleImage != null)
                ToggleImage.Source = new BitmapImage(new Uri("/Images/circle-down.png", UriKind.RelativeOrAbsolute));

            // Zero height hides the rows without removing their controls, so their values survive
            // until the next expand.
            Rd1.Height = new GridLength(0);
            Rd2.Height = new GridLength(0);
            Rd3.Height = new GridLength(0);
            Rd4.Height = new GridLength(0);
            Rd5.Height = new GridLength(0);
        }

        private void SimpleFilterUserControl_OnLoaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
