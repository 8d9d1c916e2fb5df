/*
 * Shows a modal upgrade dialog owned by the application's main window, whose two buttons each open
 * a fixed web page through the shared URL helper.
 */
using System.Windows;
using Helium.App.UserControls;
using Helium.App.Helpers;

namespace Helium.App.Features.PremiumVersionWindow
{
    /// <summary>
    /// Interaction logic for UpgradeVersionWindow.xaml
    /// </summary>
    public partial class UpgradeVersionWindow : ImBaseWindow
    {
        public UpgradeVersionWindow()
        {
            InitializeComponent();

            // Owner is set in the constructor, before any ShowDialog call, so the dialog stays
            // above the main window and minimizes with it.
            Owner = Application.Current.MainWindow;
        }

        public static void ShowUpgradeVersionDialog()
        {
            var w = new UpgradeVersionWindow();
            // ShowDialog blocks the caller until the user closes the dialog.
            w.ShowDialog();
        }

        private void GetInfoButton_OnClick(object sender, RoutedEventArgs e)
        {
            GeneralAppHelpers.OpenUrl("https://www.vendor.example/helium");
        }
        private void PurchaseButton_OnClick(object sender, RoutedEventArgs e)
        {
            GeneralAppHelpers.OpenUrl("https://www.vendor.example/bundle");
        }
    }
}
