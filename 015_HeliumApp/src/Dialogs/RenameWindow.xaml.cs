/*
 * Collects a folder name in a dialog that owns itself to the main window; OK is disabled while the
 * text matches an existing name case-insensitively, and the header is chosen on load from
 * RenameMode.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Helpers;
using Helium.App.UserControls;

namespace Helium.App.Dialogs;

/// <summary>
/// Lets the user enter a new folder name.
/// </summary>
public partial class RenameWindow : UserControls.ImBaseWindow
{
    public RenameMode RenameMode { get; set; }
    /// <summary>
    /// validateView reads this list on every text change, so it needs to be set before the user
    /// types.
    /// </summary>
    public List<string> ExistingNames { get; set; }

    public RenameWindow()
    {
        InitializeComponent();
        Owner = (ContentControl)Application.Current.MainWindow;
    }

    private void validateView()
    {
        var existingItem = ExistingNames.FirstOrDefault(x =>
            x.Equals(TextBox.Text, System.StringComparison.InvariantCultureIgnoreCase));
        // With "Docs" listed, typing "docs" disables OK, while "Docs2" enables it.
        OkButton.IsEnabled = (existingItem == null);
    }

    private void TextBox_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        validateView();
    }

    private void OkButton_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }

    private void RenameWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
        // With any other RenameMode value, the header is left unchanged.
        if (RenameMode == RenameMode.New)
            Header = TranslationHelper.GetString("NewFolder", StringCasing.Normal);
        if (RenameMode == RenameMode.Rename)
            Header = TranslationHelper.GetString("Rename", StringCasing.Normal);
    }
}
