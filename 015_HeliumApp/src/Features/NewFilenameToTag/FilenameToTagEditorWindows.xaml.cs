/*
 * Shows the filename-to-tag editor as a modal dialog owned by the main window and returns its
 * outcome as a tuple. The window fills its view model from the tag item and at once replaces the
 * template with one guessed from the filename.
 */
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Types;
using System.Windows;

namespace Helium.App.Features.NewFilenameToTag;

public partial class FilenameToTagEditorWindows
{
    public static (string TemplateText, bool UseFullPath, Helium.FilenameToTag.ResultSet ResultSet) ShowFilenameToTagEditor(TagItem tagItem)
    {
        var window = new FilenameToTagEditorWindows();
        window.Populate(tagItem);
        var result = window.ShowDialog();
        // OK returns the view model's template, full-path flag and last result set; anything else
        // yields an empty template, false and a null result set.
        return result == true
            ? (window._viewModel.Template, window._viewModel.UseFullPath, window._viewModel.ActiveResultSet)
            : (string.Empty, false, null);
    }

    /// <summary>
    /// Created by the field initializer, so it exists when the constructor sets it as DataContext.
    /// </summary>
    private readonly FilenameToTagEditorViewModel _viewModel = new();

    public FilenameToTagEditorWindows()
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
        DataContext = _viewModel;
    }

    private void Populate(TagItem tagItem)
    {
        _viewModel.Populate(tagItem);
        _viewModel.GuessFromFilenameCommand.Execute(null);
    }


    void Cancel_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    void OK_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }
}
