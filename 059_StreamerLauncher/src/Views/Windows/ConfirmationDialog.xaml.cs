using System.Windows;
using Telerik.Windows.Controls;

namespace Streamer.Launcher.Views.Windows
{
    /// <summary>
    /// Asks a yes/no question; ShowDialog gives true for the OK button, false or null otherwise.
    /// </summary>
    public partial class ConfirmationDialog : RadWindow
    {
        public ConfirmationDialog(string title, string message, string okText, string cancelText)
        {
            InitializeComponent();
            Header = title;
            MessageText.Text = message;
            OkButton.Content = okText;
            CancelButton.Content = cancelText;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
