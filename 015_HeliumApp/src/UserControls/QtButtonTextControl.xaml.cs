/*
 * Exposes a button-style lock control whose title reads and writes the text of its inner
 * TextBlock.
 */
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.UserControls;

public partial class QtButtonTextControl : BaseLockControl
{
    public QtButtonTextControl()
    {
        InitializeComponent();
    }
    
    public string ControlTitle
    {
        get => TextBlock.Text;
        set => TextBlock.Text = value;
    }
}
