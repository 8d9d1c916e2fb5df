/*
 * Code-behind for the window that edits a tag-to-filename template, forwarding caret position and
 * Variables menu picks to TagToFilenameEditTemplateViewModel. The ViewModel property must be
 * assigned before any event fires or Dispose is called, because all three use it directly.
 */
using System;
using System.Windows;
using Helium.App.Features.TagToFilename;
using Helium.App.Helpers.View;
using Helium.App.UserControls;

namespace Helium.App.Features.TagToFilename;

public partial class TagToFilenameEditTemplateWindow : ImBaseWindow, Helium.App.Helpers.View.IViewModelAware<TagToFilenameEditTemplateViewModel>,  IDisposable
{
    #region Public and private methods

    /// <summary>
    /// Disposes the view model first; the window itself holds no other resources here.
    /// </summary>
    public void Dispose()
    {
        ViewModel.Dispose();
        GC.SuppressFinalize(this);
    }

    #endregion Public and private methods

    #region Constructor / Destructor

    public TagToFilenameEditTemplateWindow()
    {
        InitializeComponent();
        // Parents the window to the application's main window.
        Owner = (Application.Current.MainWindow);
    }

    #endregion Constructor / Destructor

    #region Eventhandlers

    private void AutoSuggestTextBox_TextChanged(object sender, RoutedEventArgs e)
    {
        var textBox = (AutoSuggestTextBox)sender;
        // Copies the caret index the text box stored into the view model, so a later variable
        // insert lands at the user's caret.
        ViewModel.CaretPos = textBox.StoredCaretIndex;
    }

    /// <summary>
    /// A pick in the Variables menu inserts its placeholder (e.g. "{{artist}}") at the caret.
    /// </summary>
    private void VariablesMenuItem_OnClick(object sender, RoutedEventArgs e)
    {
        // Only clicks whose source is a WPF MenuItem bound to a Models.MenuItem run the command;
        // any other click is ignored.
        if (e.OriginalSource is System.Windows.Controls.MenuItem { DataContext: Models.MenuItem item })
            ViewModel.AddVariableCommand.Execute(item.Value);
    }

    #endregion Eventhandlers

    #region Properties *************************************************************************

    public TagToFilenameEditTemplateViewModel ViewModel { get; set; }

    #endregion Properties
}
