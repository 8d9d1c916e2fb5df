/*
 * Loads this control's layout from its XAML through InitializeComponent; the code-behind holds no
 * state or handlers.
 */
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.UserControls
{
    /// <summary>
    /// Interaction logic for PropertyUserControl.xaml
    /// </summary>
    public partial class PropertyUserControl : UserControl
    {
        public PropertyUserControl()
        {
            InitializeComponent();
        }
    }
}
