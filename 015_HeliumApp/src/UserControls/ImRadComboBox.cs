using Telerik.Windows.Controls;

namespace Helium.App.UserControls;

/// <summary>
/// The combo box of the quick-tag button/text row (QtButtonTextControl): the control suite's
/// combo box under the program's own name.
/// </summary>
public class ImRadComboBox : RadComboBox
{
}
