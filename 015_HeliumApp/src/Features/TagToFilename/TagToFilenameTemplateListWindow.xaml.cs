/*
 * Code-behind of the template list dialog: it is owned by the main window and hands its load hook
 * to the view model's OnLoaded, so ViewModel must be assigned before the window loads.
 */
using System.Windows;
using Helium.App.Helpers.View;
using Telerik.Windows.Controls;

namespace Helium.App.Features.TagToFilename
{
    public partial class TagToFilenameTemplateListWindow : IViewModelAware<TagToFilenameTemplateListViewModel>, IViewModelEventAware
    {
        public TagToFilenameTemplateListWindow()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }

        public TagToFilenameTemplateListViewModel ViewModel { get; set; }

        public void OnLoaded()
        {
            ViewModel.OnLoaded();
        }
    }
}
