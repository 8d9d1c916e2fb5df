/*
 * Dialog that shows function and name pairs in a grid and hands them back as text. The caller sets
 * EditMode and Indata before showing it. On load the header is chosen by EditMode, and the view
 * model parses Indata and becomes both the grid's item source and the DataContext. Finished combo
 * edits in the Function and Name columns are written to the row and added to the shared suggestion
 * lists. The OK button closes with a true DialogResult so the caller can read ResultContent.
 */
using System.Windows;
using Telerik.Windows.Controls.GridView;
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.UserControls;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Editing
{
    public partial class EditIPLMCL : ImBaseWindow
    {
        public EditIplMclMode EditMode { get; set; }

        public string Indata { get; set; }
        private readonly EditIplMclVm _vm = new EditIplMclVm();

        public EditIPLMCL()
        {
            InitializeComponent();
            Owner = (System.Windows.Window)System.Windows.Application.Current.MainWindow;
        }

        public string ResultContent => _vm.ResultContent;

        private void GridView_OnBeginningEdit(object? sender, GridViewBeginningEditRoutedEventArgs e)
        {
            // Allows every cell to enter edit mode.
            e.Cancel = false;
        }

        private void GridView_OnCellEditEnded(object? sender, GridViewCellEditEndedEventArgs e)
        {
            // Only combo box editors are handled; other cell editors end without touching the row.
            if (e.EditingElement is not RadComboBox combo) return;
            if (e.Cell.Column.UniqueName == "Function")
            {
                var text = combo.Text;
                // With the global capitalizer on, the typed text passes through the word replacer
                // before it is listed and stored on the row.
                if (HeliumGlobal.Instance.CapitalizerActive) text = Infrastructure.Bootstrapper.ServiceLocator.Instance.WordReplacerCapitalizer.Process(text, Abstractions.Types.CapitalizationType.None);
                ContentDatasources.ContentDataSources.Instance.AddToList("TE_FUNCTIONS" ,text);
                ((EditIplMclItem)e.Cell.DataContext).Function = text;
            } else if (e.Cell.Column.UniqueName == "Name")
            {
                var text = combo.Text;
                if (HeliumGlobal.Instance.CapitalizerActive) text = Infrastructure.Bootstrapper.ServiceLocator.Instance.WordReplacerCapitalizer.Process(text, Abstractions.Types.CapitalizationType.None);
                ContentDatasources.ContentDataSources.Instance.AddToList("TE_FUNCTION_PERSON", text);
                ((EditIplMclItem)e.Cell.DataContext).Name = text;
            }
        }

        private void CButtonBase_OnClick(object sender, RoutedEventArgs e)
        {

        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void EditIPLMCL_OnLoaded(object sender, RoutedEventArgs e)
        {
            Header = TranslationHelper.GetString(EditMode == EditIplMclMode.Ipl ? "EditIplTitle" : "EditMclTitle", StringCasing.Normal);
            _vm.Populate(Indata);
            GridView.ItemsSource = _vm.Items;
            DataContext  = _vm;
        }
    }
}
