/*
 * A WPF page for editing a capitalize-field action, offering editable string fields sorted by
 * display name and a list of capitalization modes. Populate records the holder's field position in
 * FromIndex and selects the mode whose CapitalizationType matches; the Loaded handler then selects
 * the field. GetHolder builds a CapitalizeFieldActionHolder from both selections, and IsValid
 * requires both to be set. Field selection changes call the host-supplied RefreshUi.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.Features.ActionManager
{
    public partial class CapitalizeFieldActionPage : Page, IActionPage
    {
        private int FromIndex { get; set; }
        
        private readonly ActionManagerFields _fields = new ActionManagerFields();
        private readonly CapitalizationActionItems _modes = new CapitalizationActionItems();

        public CapitalizeFieldActionPage()
        {
            InitializeComponent();

            FieldComboBox.ItemsSource =
                _fields.Fields.Where(x => x.CanEdit && x.FieldType.IsStringField()).OrderBy(x => x.DisplayName);

            ModeComboBox.ItemsSource = _modes.Items;

            // -1 means no holder was loaded, so the Loaded handler keeps the empty selection.
            FromIndex = -1;
        }

        public void Populate(IActionManagerHolder holder)
        {
            FromIndex = _fields.Fields.IndexOf(_fields.Fields.FirstOrDefault(x => x.FieldType == holder.FieldType));
            FieldComboBox.SelectedIndex = FromIndex;

            ModeComboBox.SelectedIndex = _modes.Items.IndexOf(_modes.Items.FirstOrDefault(x => x.CapitalizationType == holder.CapitalizationType));
        }

        /// <summary>
        /// Relies on IsValid: if either combo box has no selection, the matching cast gives null
        /// and the following property read throws.
        /// </summary>
        public IActionManagerHolder GetHolder()
        {
            var selectedField = (ActionManagerField)FieldComboBox.SelectedItem;
            var mode = (CapitalizationActionItem)ModeComboBox.SelectedItem;

            return new Holders.CapitalizeFieldActionHolder
            {
                ActionType = ActionManagerActionType.CapitalizeField,
                FieldType = selectedField.FieldType,
                CapitalizationType = mode.CapitalizationType
            };
        }

        public bool IsValid => FieldComboBox.SelectedItem != null && ModeComboBox.SelectedItem != null;
    
        public System.Action RefreshUi { get; set; }

        private void FieldComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RefreshUi?.Invoke();
        }

        private void CapitalizeFieldActionPage_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (FromIndex != -1)
            {
                var selectedField = _fields.Fields[FromIndex];
                FieldComboBox.SelectedItem = selectedField;
            }
        }
    }
}
