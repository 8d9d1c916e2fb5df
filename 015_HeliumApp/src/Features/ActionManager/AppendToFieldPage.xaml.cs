/*
 * A WPF page for editing an append-to-field action, whose field list shows only editable string
 * fields sorted by display name. Populate copies an existing holder's prefix and suffix text into
 * the two code controls and records the matching field's position in FromIndex; the Loaded handler
 * later selects that field. GetHolder reads the current choices back into a new
 * AppendtoFieldActionHolder, and the host-supplied RefreshUi callback runs when the field
 * selection changes.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.Features.ActionManager
{
    public partial class AppendToFieldPage : Page, IActionPage
    {
        private int FromIndex { get; set; }
        
        private readonly ActionManagerFields _fields = new ActionManagerFields();

        public AppendToFieldPage()
        {
            InitializeComponent();

            FieldComboBox.ItemsSource =
                _fields.Fields.Where(x => x.CanEdit && x.FieldType.IsStringField()).OrderBy(x => x.DisplayName);

            PrefixCodes.OnChangedAction += RefreshUi;
            SuffixCodes.OnChangedAction += RefreshUi;

            // -1 marks that Populate has not run, so the Loaded handler leaves the selection
            // alone.
            FromIndex = -1;
        }

        public void Populate(IActionManagerHolder holder)
        {
            FromIndex = _fields.Fields.IndexOf(_fields.Fields.FirstOrDefault(x => x.FieldType == holder.FieldType));
            FieldComboBox.SelectedIndex = FromIndex;

            PrefixCodes.TemplateTextBox.Text = holder.Prefix;
            SuffixCodes.TemplateTextBox.Text = holder.Suffix;
        }

        public IActionManagerHolder GetHolder()
        {
            // Call only when IsValid is true: with nothing selected the cast yields null and
            // reading FieldType throws.
            var selectedField = (ActionManagerField)FieldComboBox.SelectedItem;

            return new Holders.AppendtoFieldActionHolder
            {
                ActionType = ActionManagerActionType.AppendToField,
                FieldType = selectedField.FieldType,
                Prefix = PrefixCodes.TextData,
                Suffix = SuffixCodes.TextData
            };
        }

        public bool IsValid => FieldComboBox.SelectedItem != null;
        public System.Action RefreshUi { get; set; }

        private void FieldComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RefreshUi?.Invoke();
        }

        private void AppendToFieldPage_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (FromIndex != -1)
            {
                var selectedField = _fields.Fields[FromIndex];
                FieldComboBox.SelectedItem = selectedField;
            }
        }
    }
}
