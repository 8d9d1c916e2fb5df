using System;
using System.Windows;
using System.Windows.Controls;
using Helium.App.UserControls.General;

namespace Helium.App.UserControls
{
    /// <summary>
    /// Interaction logic for CodesButtonUserControl.xaml
    /// </summary>
    public partial class CodesButtonUserControl : UserControl
    {
        #region Properties

        /// <summary>
        /// Invoked on every change to the template text, whether typed or inserted from the code
        /// menu. When it is null, nobody is notified.
        /// </summary>
        public Action OnChangedAction { get; set; }

        #endregion

        #region Class Methods

        private readonly CodesButtonViewModel _vm = new CodesButtonViewModel();

        public CodesButtonUserControl()
        {
            InitializeComponent();
            DataContext = _vm;
            
            // Chosen codes are appended at the end of the text, not at the caret. The append
            // raises TextChanged, so OnChangedAction runs for inserted codes too.
            _vm.InvokerAction += arg => { TemplateTextBox.Text += arg; };
        }

        public string TextData => TemplateTextBox.Text;

        #endregion

        #region UI Events

        private void TemplateTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            OnChangedAction?.Invoke();
        }

        #endregion
    }
}
