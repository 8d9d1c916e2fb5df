/*
 * Code-behind for the years page that only loads its markup.
 */
using System.Windows.Controls;

#nullable disable
namespace Helium.App.UserControls
{
  public partial class YearsPageUserControl : UserControl
  {
    public YearsPageUserControl()
    {
      this.InitializeComponent();
    }
  }
}
