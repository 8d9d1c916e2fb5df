/*
 * Maps tag-editor and tool options between HeliumGlobal.Instance and the controls of this page.
 * The constructor makes three controls visible. Populate copies the stored flags into radio
 * buttons and check boxes. SaveSettings writes them back and stores an unset check state as false.
 */
using System.Windows.Controls;
using Helium.App.Models;

namespace Helium.App.Features.Options.Tools;

public partial class OptionsToolsPage : Page, IOptionsPage
{
    public OptionsToolsPage()
    {
        InitializeComponent();

        // These three controls are set to Visible in code whenever the page is built.
        TagEditorHeader.Visibility = System.Windows.Visibility.Visible;
        UseGroupedViewForMultipleAlbums.Visibility = System.Windows.Visibility.Visible;
        UseAsEmbeddedEditor.Visibility = System.Windows.Visibility.Visible;
    }

    public string SearchContents  { get; set; }
    
    public void Populate()
    {
        // Exactly one of the two radio buttons is checked here. SaveSettings reads only the
        // advanced button, so choosing the standard one saves false.
        if (HeliumGlobal.Instance.UseAdvancedTagEditor)
        {
            AdvancedTagEditorRadioButton.IsChecked = true;
        }
        else
        {
            StandardTagEditorRadioButton.IsChecked = true;
        }
        
        EditMartOverwritePictures.IsChecked = HeliumGlobal.Instance.EditMartOverwritePictures;
        EditMartSkipVisualMatches.IsChecked = HeliumGlobal.Instance.EditMartSkipVisualMatches;
        EditMartTakeFirstMatchByName.IsChecked = HeliumGlobal.Instance.EditMartTakeFirstMatchByName;
        ForceDownloadInRipper.IsChecked = HeliumGlobal.Instance.DirectDownloadInRipper;
        UseGroupedViewForMultipleAlbums.IsChecked = HeliumGlobal.Instance.GroupedTeModeEnabled;
        UseAsEmbeddedEditor.IsChecked = HeliumGlobal.Instance.EmbeddedTagEditor;
        
        AddPicturesFromTags.IsChecked = HeliumGlobal.Instance.AddPicturesFromTags;
        PrioritizePicturesFromTags.IsChecked = HeliumGlobal.Instance.PriorotizePicturesFromTags;
     }


    public void SaveSettings()
    {
        // IsChecked is a nullable bool; a null (indeterminate) state is saved as false, here and
        // on every line below.
        HeliumGlobal.Instance.UseAdvancedTagEditor = AdvancedTagEditorRadioButton.IsChecked ?? false;
        HeliumGlobal.Instance.EditMartOverwritePictures = EditMartOverwritePictures.IsChecked ?? false;
        HeliumGlobal.Instance.EditMartSkipVisualMatches = EditMartSkipVisualMatches.IsChecked ?? false;
        HeliumGlobal.Instance.EditMartTakeFirstMatchByName = EditMartTakeFirstMatchByName.IsChecked ?? false;
        HeliumGlobal.Instance.DirectDownloadInRipper = ForceDownloadInRipper.IsChecked ?? false;
        HeliumGlobal.Instance.GroupedTeModeEnabled = UseGroupedViewForMultipleAlbums.IsChecked ?? false;
        HeliumGlobal.Instance.EmbeddedTagEditor = UseAsEmbeddedEditor.IsChecked ?? false;
        
        HeliumGlobal.Instance.AddPicturesFromTags = AddPicturesFromTags.IsChecked ?? false;
        HeliumGlobal.Instance.PriorotizePicturesFromTags = PrioritizePicturesFromTags.IsChecked ?? false;
    }
}
