/*
 * Loads the control's layout from its XAML through InitializeComponent and adds no behaviour of
 * its own in code.
 */
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.UserControls
{
    /// <summary>
    /// Interaction logic for PropertyRatingUserControl.xaml
    /// </summary>
    public partial class PropertyRatingUserControl : UserControl
    {
        public PropertyRatingUserControl()
        {
            InitializeComponent();
        }
    }
}
