/*
 * An options page that lets the user edit custom field names, release type names, the release type
 * mapper, user track-list columns and ME columns, each in its own Telerik grid. The grids are
 * bound to collections in one view model. Edits made in the grids change those view model items in
 * place. SaveSettings later copies the items into the HeliumGlobal singleton, and the
 * BeginningEdit handlers keep the "Key" column of three grids read-only.
 */
using System;
using System.Collections.Generic;
using Telerik.Windows.Data;
using System.Windows.Controls;
using System.Windows;

using Helium.Models;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Helium.Business;
using Helium.App.ViewModels;
using Helium.App.Helpers;
using Helium.App.Features.Settings;
using Helium.App.Features.Options;
using Helium.App.Features.Options.Views;
using Helium.App.Models;
using Helium.App.Models.Types;

namespace Helium.App.Views.Options
{
    /// <summary>
    /// Interaction logic for OptionsCustomFieldsAndReleaseTypeNames.xaml
    /// </summary>
    public partial class OptionsCustomFieldsAndReleaseTypeNames : Page, IOptionsPage
    {
        /// <summary>
        /// The only state on the page: the constructor binds the grids to its collections, and
        /// SaveSettings reads the same collections back.
        /// </summary>
        readonly OptionsCustomFieldsVm _vm = new OptionsCustomFieldsVm();

        public string SearchContents { get; set; }

        public OptionsCustomFieldsAndReleaseTypeNames()
        {
            this.InitializeComponent();
            this.DataContext = _vm;
            // Each grid gets the view model's own collection rather than a copy, so row edits are
            // already in _vm when SaveSettings runs.
            GridView.ItemsSource = _vm.CustomFields;
            GridViewRt.ItemsSource = _vm.ReleaseTypes;
            GridViewRtMap.ItemsSource = _vm.ReleaseTypeMapperItems;
            GridViewCC.ItemsSource = _vm.UserColumns;
            GridViewMeUd.ItemsSource = _vm.MeColumns;

            // Without the premium version, the notice is shown and all five grids are disabled.
            // SaveSettings does not check this, so it still writes back whatever the collections
            // hold.
            if (GeneralAppHelpers.IsPremiumVersion == false)
            {
                TbPremium.Visibility = Visibility.Visible;
                GridView.IsEnabled = false;
                GridViewRt.IsEnabled = false;
                GridViewCC.IsEnabled = false;
                GridViewMeUd.IsEnabled = false;
                GridViewRtMap.IsEnabled = false;
            }
        }

        public void Populate()
        {

        }

        /// <summary>
        /// SaveSettings reads by fixed index, so CustomFields must have at least 10 items and
        /// ReleaseTypes at least 5. Item 0 maps to setting 1, item 9 to setting 10, and so on.
        /// </summary>
        public void SaveSettings()
        {
            HeliumGlobal hg = HeliumGlobal.Instance;

            hg.CustomFieldName1 = this._vm.CustomFields[0].DisplayName;
            hg.CustomFieldName2 = this._vm.CustomFields[1].DisplayName;
            hg.CustomFieldName3 = this._vm.CustomFields[2].DisplayName;
            hg.CustomFieldName4 = this._vm.CustomFields[3].DisplayName;
            hg.CustomFieldName5 = this._vm.CustomFields[4].DisplayName;
            hg.CustomFieldName6 = this._vm.CustomFields[5].DisplayName;
            hg.CustomFieldName7 = this._vm.CustomFields[6].DisplayName;
            hg.CustomFieldName8 = this._vm.CustomFields[7].DisplayName;
            hg.CustomFieldName9 = this._vm.CustomFields[8].DisplayName;
            hg.CustomFieldName10 = this._vm.CustomFields[9].DisplayName;

            hg.CustomFieldMap1 = this._vm.CustomFields[0].MapToFrame;
            hg.CustomFieldMap2 = this._vm.CustomFields[1].MapToFrame;
            hg.CustomFieldMap3 = this._vm.CustomFields[2].MapToFrame;
            hg.CustomFieldMap4 = this._vm.CustomFields[3].MapToFrame;
            hg.CustomFieldMap5 = this._vm.CustomFields[4].MapToFrame;
            hg.CustomFieldMap6 = this._vm.CustomFields[5].MapToFrame;
            hg.CustomFieldMap7 = this._vm.CustomFields[6].MapToFrame;
            hg.CustomFieldMap8 = this._vm.CustomFields[7].MapToFrame;
            hg.CustomFieldMap9 = this._vm.CustomFields[8].MapToFrame;
            hg.CustomFieldMap10 = this._vm.CustomFields[9].MapToFrame;

            hg.CustomMaxLength1 = this._vm.CustomFields[0].MaxLength;
            hg.CustomMaxLength2 = this._vm.CustomFields[1].MaxLength;
            hg.CustomMaxLength3 = this._vm.CustomFields[2].MaxLength;
            hg.CustomMaxLength4 = this._vm.CustomFields[3].MaxLength;
            hg.CustomMaxLength5 = this._vm.CustomFields[4].MaxLength;
            hg.CustomMaxLength6 = this._vm.CustomFields[5].MaxLength;
            hg.CustomMaxLength7 = this._vm.CustomFields[6].MaxLength;
            hg.CustomMaxLength8 = this._vm.CustomFields[7].MaxLength;
            hg.CustomMaxLength9 = this._vm.CustomFields[8].MaxLength;
            hg.CustomMaxLength10 = this._vm.CustomFields[9].MaxLength;

            hg.CustomReleaseType1 = this._vm.ReleaseTypes[0].DisplayName;
            hg.CustomReleaseType2 = this._vm.ReleaseTypes[1].DisplayName;
            hg.CustomReleaseType3 = this._vm.ReleaseTypes[2].DisplayName;
            hg.CustomReleaseType4 = this._vm.ReleaseTypes[3].DisplayName;
            hg.CustomReleaseType5 = this._vm.ReleaseTypes[4].DisplayName;

            // These two save calls run after the custom field and release type values are copied.
            // They run before the user columns, ME columns and mapper values below are written to
            // the singleton.
            var gs = new GeneralBusiness();
            gs.SaveCustomReleaseTypes();
            gs.SaveCustomFieldNames();

            
            //CCs
            for (var i = 0; i < this._vm.UserColumns.Count; i++)
            {
                // CustomTrackListColumns is indexed with the same i, so it needs at least as many
                // entries as UserColumns.
                hg.CustomTrackListColumns[i].DisplayName = this._vm.UserColumns[i].DisplayName;
                hg.CustomTrackListColumns[i].Template = this._vm.UserColumns[i].Template;
                // Only the first five user columns have a link setting. For i of 5 or more, only
                // DisplayName and Template are copied.
                if (i == 0)
                {
                    // LinkTypeValue is cast straight to TrackListLinkTypes, so it must hold a
                    // value of that enum.
                    hg.UserColumn1Link = (TrackListLinkTypes)this._vm.UserColumns[i].LinkTypeValue;
                }
                else if (i == 1)
                {
                    hg.UserColumn2Link = (TrackListLinkTypes)this._vm.UserColumns[i].LinkTypeValue;
                }
                else if (i == 2)
                {
                    hg.UserColumn3Link = (TrackListLinkTypes)this._vm.UserColumns[i].LinkTypeValue;
                }
                else if (i == 3)
                {
                    hg.UserColumn4Link = (TrackListLinkTypes)this._vm.UserColumns[i].LinkTypeValue;
                }
                else if (i == 4)
                {
                    hg.UserColumn5Link = (TrackListLinkTypes)this._vm.UserColumns[i].LinkTypeValue;
                }
            }

            //MEs
            var meCols = new List<string>();

            for (var i = 0; i < this._vm.MeColumns.Count; i++)
            {
                meCols.Add(this._vm.MeColumns[i].Template);
            }

            HeliumGlobal.Instance.MeUserColumnNames = meCols;

            foreach (var mapper in _vm.ReleaseTypeMapperItems)
            {
                // Assigning through the indexer sets the entry for each mapper item's ReleaseType.
                // Keys with no item in the grid are not touched by this loop.
                HeliumGlobal.Instance.ReleaseTypeMapper[mapper.ReleaseType] = mapper.Value;
            }

        }

        private void GridView_OnSelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            // When the selection is cleared, SelectedItem is null, so SelectedCustomItem becomes
            // null.
            _vm.SelectedCustomItem = (CustomFieldItem)GridView.SelectedItem;
        }

        private void GridView_OnCellEditEnded(object sender, GridViewCellEditEndedEventArgs e)
        {

        }

        private void GridView_OnBeginningEdit(object sender, GridViewBeginningEditRoutedEventArgs e)
        {
            // The comparison ignores case, so a column named "key" or "KEY" is also blocked.
            // Setting Cancel stops the edit, and Handled stops the event from going further.
            if (e.Cell.Column.UniqueName.Equals("Key", StringComparison.InvariantCultureIgnoreCase))
            {
                e.Cancel = true;
                e.Handled = true;
            }
        }

        private void GridViewCC_OnSelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            // The selected grid row is passed to the view model as SelectedUserColumnItem, or null
            // when nothing is selected.
            _vm.SelectedUserColumnItem = (UserColumnItem)GridViewCC.SelectedItem;
        }

        private void GridViewCC_OnBeginningEdit(object sender, GridViewBeginningEditRoutedEventArgs e)
        {
            // Same rule as the custom field grid: the user column keys cannot be edited.
            if (e.Cell.Column.UniqueName.Equals("Key", StringComparison.InvariantCultureIgnoreCase))
            {
                e.Cancel = true;
                e.Handled = true;
            }
        }

        private void GridViewMeUd_OnSelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            // ME column rows use the same UserColumnItem type as the user column grid.
            _vm.SelectedMeColumn = (UserColumnItem)GridViewMeUd.SelectedItem;
        }

        private void GridViewMeUd_OnBeginningEdit(object sender, GridViewBeginningEditRoutedEventArgs e)
        {
            // Same rule again, so ME column keys stay fixed, while their other cells can still be
            // edited.
            if (e.Cell.Column.UniqueName.Equals("Key", StringComparison.InvariantCultureIgnoreCase))
            {
                e.Cancel = true;
                e.Handled = true;
            }
        }
    }
}
