/*
 * Asks for a search text, a replacement text and a regular-expression flag in a modal window.
 * ShowReplaceDialog returns them only when the button set DialogResult to true.
 */
using Helium.App.Models;
using Helium.App.UserControls;

namespace Helium.App.Dialogs
{
    /// <summary>
    /// Interaction logic for ReplaceWindow.xaml
    /// </summary>
    public partial class ReplaceWindow : ImBaseWindow
    {
        public ReplaceWindow()
        {
            InitializeComponent();
            Owner = System.Windows.Application.Current.MainWindow;
        }

        /// <summary>
        /// Closing without the button leaves DialogResult null, which GetValueOrDefault treats as
        /// false, so the method returns false with empty strings.
        /// </summary>
        public static (bool yes, string popTagValue, string pushTagValue, bool useRegExp) ShowReplaceDialog()
        {
            var rw = new ReplaceWindow();
            rw.ShowDialog();
            if (rw.DialogResult.GetValueOrDefault())
            {
                return (true, rw.ReplaceTb.Text, rw.WithTb.Text, rw.RegExpCb.IsChecked.GetValueOrDefault());
            }
            return (false, string.Empty, string.Empty, false);
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
