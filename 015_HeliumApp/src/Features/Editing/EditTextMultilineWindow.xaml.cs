/*
 * Dialog for editing multiline text as either a biography or lyrics; setting EditTextType picks
 * the translated header. SetData stores the artist and title used for lyrics downloads. The
 * download button is shown only in lyrics mode with at least one lyrics plugin registered, and a
 * non-empty downloaded result replaces the editor text.
 */
using System.Windows;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;

namespace Helium.App.Features.Editing;

public partial class EditTextMultilineWindow
{
    private string _artist;
    private string _title;

    private EditTextType _editTextType;

    public EditTextMultilineWindow()
    {
        InitializeComponent();
        Owner = (Window)Application.Current.MainWindow;
    }

    public void SetData(string artist, string title)
    {
        _artist = artist;
        _title = title;
    }

    public EditTextType EditTextType
    {
        get => _editTextType;
        set
        {
            _editTextType = value;
            // Any value other than these two leaves the header and the download button as they
            // were.
            switch (_editTextType)
            {
                case EditTextType.Biography:
                    Header = TranslationHelper.GetString("EditBiography");
                    break;
                case EditTextType.Lyrics:
                    Header = TranslationHelper.GetString("EditLyrics");
                    if (ServiceLocator.Instance.HeliumDownloadPluginEngine.AllLyricsPlugins.Count != 0)
                    {
                        DownloadButton.Visibility = Visibility.Visible;
                    }
                    break;
            }
        }
    }

    private void OkButton_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }

    /// <summary>
    /// The artist and title are whatever SetData last stored, so SetData should be called before
    /// the dialog is shown.
    /// </summary>
    private void DownloadButton_OnClick(object sender, RoutedEventArgs e)
    {
        var result = DownloadLyricsWindow.DownloadLyrics(_artist, _title);
        if (!string.IsNullOrEmpty(result))
        {
            MarkDownEditorUserControl.SetEditText(result);
        }
    }
}
