// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): members the desktop program's feature folders
// (015 src/Features, 056 ImCircularProgress) use beyond the other files of this stand-in.
using System.Windows;

namespace Telerik.Windows.Controls
{
    public partial class RadCircularProgressBar
    {
        public static readonly DependencyProperty IndeterminateIndicatorRatioProperty = DependencyProperty.Register(
            nameof(IndeterminateIndicatorRatio), typeof(double), typeof(RadCircularProgressBar), new PropertyMetadata(0.25));

        // Share of the ring the moving indicator covers while indeterminate.
        public double IndeterminateIndicatorRatio
        {
            get { return (double)GetValue(IndeterminateIndicatorRatioProperty); }
            set { SetValue(IndeterminateIndicatorRatioProperty, value); }
        }
    }
}
