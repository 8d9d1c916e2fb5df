/*
 * Multi-line text editor used for either a biography or lyrics. Setting EditTextType chooses the
 * header and, for lyrics, shows a download button when at least one lyrics plugin is present.
 * SetData must supply artist and title before Download is clicked, because the download uses them.
 */
using System.Linq;
using System.Windows;
using Helium.App.Helpers;
using Helium.App.UserControls;
using Helium.App.Dialogs;
using Helium.App.Infrastructure.Bootstrapper;

// ReSharper disable ArrangeThisQualifier

namespace Helium.App.Dialogs
{
  /// <summary>
  /// Interaction logic for EditTextMultilineWindow.xaml
  /// </summary>
  public partial class EditTextMultilineWindow : ImBaseWindow
  {
    string _artist;
    string _title;
    EditTextType _editTextType;

    public EditTextMultilineWindow()
    {
      InitializeComponent();
      // Set owner
      Owner = (Window)Application.Current.MainWindow;
    }

    public void SetData(string artist, string title)
    {
      _artist = artist;
      _title = title;
    }

    public EditTextType EditTextType
    {
      get { return _editTextType; }
      set
      {
        _editTextType = value;
        // The button is only ever made visible here, so for biographies or when no lyrics plugin
        // exists, it keeps its XAML visibility.
        switch (_editTextType)
        {
          case EditTextType.Biography:
            Header = TranslationHelper.GetString("EditBiography");
            break;
          case EditTextType.Lyrics:
            Header = TranslationHelper.GetString("EditLyrics");
            if (ServiceLocator.Instance.PluginEngine.AllLyricsPlugins.Any())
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

    private void DownloadButton_OnClick(object sender, RoutedEventArgs e)
    {
      var lyrics = DownloadLyricsWindow.DownloadLyrics(_artist, _title);
      // A null or empty download result leaves the existing text untouched.
      if (!string.IsNullOrEmpty(lyrics))
      {
        TextContent.Text = lyrics;
      }
    }
  }
}
