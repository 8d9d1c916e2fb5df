/*
 * Code-behind for a HelpBaseUserControl subclass whose only logic is loading its XAML-defined
 * content through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.ViewModels;
using Telerik.Windows.Controls;
using Helium.App;

namespace Helium.App.UserControls.Insights
{
    public partial class AlbumInsightUserControl : HelpBaseUserControl
    {
        public AlbumInsightUserControl()
        {
            this.InitializeComponent();
        }
    }
}
