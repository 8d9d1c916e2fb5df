using Telerik.Windows.Controls;

namespace Helium.App.UserControls
{
    /// <summary>
    /// The editable value box of the quick-tag button-text control (QtButtonTextControl): the control suite's combo
    /// box under the program's own name.
    /// </summary>
    public class ImRadComboBox : RadComboBox
    {
    }
}
