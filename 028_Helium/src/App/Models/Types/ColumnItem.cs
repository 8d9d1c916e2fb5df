/*
 * Describes one list column: its names, visibility, position, width and the header text to show.
 * Only Visible raises change notification; the other properties are plain. ActualDisplayName works
 * out the header from UniqueName each time it is read. It takes user-set names from the global
 * settings for custom and user columns, fixed text for a few built-in columns, and DisplayName for
 * everything else.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Helium.App.Models.Properties;

namespace Helium.App.Models.Types
{
    public class ColumnItem : INotifyPropertyChanged
    {
        private bool _visible;

        public string? ColumnName { get; set; }
        public string? DisplayName { get; set; }
        public string? UniqueName { get; set; }
        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                // Raised on every assignment, even when the value does not change.
                this.OnPropertyChanged("Visible");
            }
        }
        public int DisplayIndex { get; set; }
        public double Width { get; set; }

        public string? ActualDisplayName
        {
            get
            {
                // Matching is exact and case-sensitive, so a null or unknown UniqueName falls
                // through to DisplayName. Nothing is cached and no change notification is raised
                // for this property, so a renamed field appears only when the header is read
                // again.
                switch (UniqueName)
                {
                    // Custom1 to Custom10 map one-to-one to the ten global custom field name
                    // settings.
                    case "Custom1": return HeliumGlobal.Instance.CustomFieldName1;
                    case "Custom2": return HeliumGlobal.Instance.CustomFieldName2;
                    case "Custom3": return HeliumGlobal.Instance.CustomFieldName3;
                    case "Custom4": return HeliumGlobal.Instance.CustomFieldName4;
                    case "Custom5": return HeliumGlobal.Instance.CustomFieldName5;
                    case "Custom6": return HeliumGlobal.Instance.CustomFieldName6;
                    case "Custom7": return HeliumGlobal.Instance.CustomFieldName7;
                    case "Custom8": return HeliumGlobal.Instance.CustomFieldName8;
                    case "Custom9": return HeliumGlobal.Instance.CustomFieldName9;
                    case "Custom10": return HeliumGlobal.Instance.CustomFieldName10;
                    case "ManuallyEnqueued": return "Manually enqueued";
                    case "PlayqueueIndex": return "Play queue index";
                    case "CdColumn": return "CD (grouping)";
                    // UserColumnN reads slot N-1 of the global custom column list, so
                    // "UserColumn4" takes index 3. The list must hold at least N entries for that
                    // name.
                    case "UserColumn1": return HeliumGlobal.Instance.CustomTrackListColumns[0].DisplayName;
                    case "UserColumn2": return HeliumGlobal.Instance.CustomTrackListColumns[1].DisplayName;
                    case "UserColumn3": return HeliumGlobal.Instance.CustomTrackListColumns[2].DisplayName;
                    case "UserColumn4": return HeliumGlobal.Instance.CustomTrackListColumns[3].DisplayName;
                    case "UserColumn5": return HeliumGlobal.Instance.CustomTrackListColumns[4].DisplayName;
                    case "UserColumn6": return HeliumGlobal.Instance.CustomTrackListColumns[5].DisplayName;
                    case "UserColumn7": return HeliumGlobal.Instance.CustomTrackListColumns[6].DisplayName;
                    case "UserColumn8": return HeliumGlobal.Instance.CustomTrackListColumns[7].DisplayName;
                    case "UserColumn9": return HeliumGlobal.Instance.CustomTrackListColumns[8].DisplayName;
                    case "UserColumn10": return HeliumGlobal.Instance.CustomTrackListColumns[9].DisplayName;
                    case "Favourite": return "Is Favourite";
                    case "Temperature": return "Temperature";
                    default: return DisplayName;
                }
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
