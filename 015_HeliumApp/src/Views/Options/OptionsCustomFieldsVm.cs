/*
 * Copies the custom field settings out of the HeliumGlobal singleton into observable collections
 * of row view models, once, in the constructor, so the options page can bind grids to them and
 * edit rows in place. Each row class raises a property change notification when an editable value
 * is set, so bound cells refresh. Key and ReleaseType are plain properties fixed when the row is
 * built. The three Selected properties hold the current row of each editable list for the page.
 * Nothing here reads the globals again after construction.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Helium.App.Features.Options.Views;
using Helium.App.Models;
using Telerik.Windows.Controls;
using ZalreLia.Abstractions.Types;

namespace Helium.App.Views.Options
{
    /// <summary>
    /// Editable copy of the custom field settings for the custom fields page: the ten custom tag
    /// fields, the five custom release type names, the release type text mapper, the user-defined
    /// track list columns and the Music Explorer user columns. Filled once from HeliumGlobal when
    /// the page is made; the page writes the rows back when the options are saved.
    /// </summary>
    public class OptionsCustomFieldsVm : ViewModelBase
    {
        /// <summary>
        /// Backing field of SelectedCustomItem; null until the page selects a row.
        /// </summary>
        private CustomFieldItem _selectedCustomItem;
        private UserColumnItem _selectedUserColumnItem;
        private UserColumnItem _selectedMeColumn;

        /// <summary>
        /// Holds exactly ten rows in order Custom1 to Custom10; the collection instance is never
        /// replaced, so bindings made to it stay valid.
        /// </summary>
        public ObservableCollection<CustomFieldItem> CustomFields { get; } = new ObservableCollection<CustomFieldItem>();

        public ObservableCollection<CustomReleaseTypeItem> ReleaseTypes { get; } = new ObservableCollection<CustomReleaseTypeItem>();

        public ObservableCollection<ReleaseTypeMapperItem> ReleaseTypeMapperItems { get; } = new ObservableCollection<ReleaseTypeMapperItem>();

        public ObservableCollection<UserColumnItem> UserColumns { get; } = new ObservableCollection<UserColumnItem>();

        /// <summary>
        /// Music Explorer user column rows; only Key and Template are filled for these.
        /// </summary>
        public ObservableCollection<UserColumnItem> MeColumns { get; } = new ObservableCollection<UserColumnItem>();

        public CustomFieldItem SelectedCustomItem
        {
            get => _selectedCustomItem;
            set
            {
                _selectedCustomItem = value;
                // No equality check is made, so assigning the same row again still raises the
                // notification.
                OnPropertyChanged(() => SelectedCustomItem);
            }
        }

        public UserColumnItem SelectedUserColumnItem
        {
            get => _selectedUserColumnItem;
            set
            {
                _selectedUserColumnItem = value;
                OnPropertyChanged(() => SelectedUserColumnItem);
            }
        }

        public UserColumnItem SelectedMeColumn
        {
            get => _selectedMeColumn;
            set
            {
                _selectedMeColumn = value;
                OnPropertyChanged(() => SelectedMeColumn);
            }
        }

        public OptionsCustomFieldsVm()
        {
            // Every value is read from the singleton at this moment; later changes to the globals
            // do not reach this copy.
            var hg = HeliumGlobal.Instance;

            var names = new[] { hg.CustomFieldName1, hg.CustomFieldName2, hg.CustomFieldName3, hg.CustomFieldName4, hg.CustomFieldName5, hg.CustomFieldName6, hg.CustomFieldName7, hg.CustomFieldName8, hg.CustomFieldName9, hg.CustomFieldName10 };
            var maps = new[] { hg.CustomFieldMap1, hg.CustomFieldMap2, hg.CustomFieldMap3, hg.CustomFieldMap4, hg.CustomFieldMap5, hg.CustomFieldMap6, hg.CustomFieldMap7, hg.CustomFieldMap8, hg.CustomFieldMap9, hg.CustomFieldMap10 };
            var lengths = new[] { hg.CustomMaxLength1, hg.CustomMaxLength2, hg.CustomMaxLength3, hg.CustomMaxLength4, hg.CustomMaxLength5, hg.CustomMaxLength6, hg.CustomMaxLength7, hg.CustomMaxLength8, hg.CustomMaxLength9, hg.CustomMaxLength10 };
            // The loop runs on names.Length and indexes maps and lengths with the same i, so those
            // three arrays must keep the same length or the loop throws.
            for (var i = 0; i < names.Length; i++)
            {
                // Keys are 1-based: index 0 becomes "Custom1" and index 9 becomes "Custom10", and
                // each row takes the name, frame and length at the same index.
                CustomFields.Add(new CustomFieldItem { Key = "Custom" + (i + 1), DisplayName = names[i], MapToFrame = maps[i], MaxLength = lengths[i] });
            }

            var releaseTypeNames = new[] { hg.CustomReleaseType1, hg.CustomReleaseType2, hg.CustomReleaseType3, hg.CustomReleaseType4, hg.CustomReleaseType5 };
            for (var i = 0; i < releaseTypeNames.Length; i++)
            {
                // Uses the same 1-based key scheme as the custom fields, giving Custom1 to
                // Custom5.
                ReleaseTypes.Add(new CustomReleaseTypeItem { Key = "Custom" + (i + 1), DisplayName = releaseTypeNames[i] });
            }

            // Runs before ReleaseTypeMapper is enumerated; one row is made per key/value pair, in
            // the mapper's enumeration order.
            HeliumGlobal.EnsureReleaseTypeTextMapper();
            foreach (var pair in hg.ReleaseTypeMapper)
            {
                ReleaseTypeMapperItems.Add(new ReleaseTypeMapperItem { ReleaseType = pair.Key, Value = pair.Value });
            }

            // The first five columns carry a link type (UserColumn1Link to UserColumn5Link).
            var links = new[] { hg.UserColumn1Link, hg.UserColumn2Link, hg.UserColumn3Link, hg.UserColumn4Link, hg.UserColumn5Link };
            // The row count follows CustomTrackListColumns, not the five links; with seven
            // columns, rows 0 to 4 take UserColumn1Link to UserColumn5Link cast to int and rows 5
            // and 6 get 0.
            for (var i = 0; i < hg.CustomTrackListColumns.Count; i++)
            {
                var col = hg.CustomTrackListColumns[i];
                UserColumns.Add(new UserColumnItem
                {
                    Key = col.Key,
                    DisplayName = col.DisplayName,
                    Template = col.Template,
                    LinkTypeValue = i < links.Length ? (int)links[i] : 0
                });
            }

            // A null name list is treated as empty, so MeColumns stays empty instead of throwing.
            var meColumns = hg.MeUserColumnNames ?? new List<string>();
            for (var i = 0; i < meColumns.Count; i++)
            {
                // Keys are ME1, ME2 and so on from the list position; the name goes into Template
                // and DisplayName stays null.
                MeColumns.Add(new UserColumnItem { Key = "ME" + (i + 1), Template = meColumns[i] });
            }
        }
    }

    /// <summary>
    /// One custom tag field: its name in the program, the tag frame it maps to and its maximum
    /// length.
    /// </summary>
    public class CustomFieldItem : ViewModelBase
    {
        private string _displayName;
        private string _mapToFrame;
        private int _maxLength;

        /// <summary>
        /// Set once when the row is built; it raises no notification, unlike the editable values.
        /// </summary>
        public string Key { get; set; }

        public string DisplayName
        {
            get => _displayName;
            set
            {
                _displayName = value;
                OnPropertyChanged(() => DisplayName);
            }
        }

        public string MapToFrame
        {
            get => _mapToFrame;
            set
            {
                _mapToFrame = value;
                OnPropertyChanged(() => MapToFrame);
            }
        }

        public int MaxLength
        {
            get => _maxLength;
            set
            {
                _maxLength = value;
                OnPropertyChanged(() => MaxLength);
            }
        }
    }

    /// <summary>
    /// The name of one custom release type (Custom1 to Custom5).
    /// </summary>
    public class CustomReleaseTypeItem : ViewModelBase
    {
        private string _displayName;

        public string Key { get; set; }

        public string DisplayName
        {
            get => _displayName;
            set
            {
                _displayName = value;
                OnPropertyChanged(() => DisplayName);
            }
        }
    }

    /// <summary>
    /// The text a release type is written as (HeliumGlobal.ReleaseTypeMapper).
    /// </summary>
    public class ReleaseTypeMapperItem : ViewModelBase
    {
        private string _value;

        /// <summary>
        /// Set once when the row is built; only Value is edited and notified.
        /// </summary>
        public ReleaseTypes ReleaseType { get; set; }

        public string Value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChanged(() => Value);
            }
        }
    }
}
