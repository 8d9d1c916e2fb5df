/*
 * Edits the script path of a run-script action: Populate loads a holder's Content into the text
 * box, Browse fills it from a file dialog, and GetHolder wraps the current text in a new holder
 * typed RunScript.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Features.ActionManager.Holders;
using Helium.App.Helpers;

namespace Helium.App.Features.ActionManager;

/// <summary>
/// Interaction logic for AmRunScriptPage.xaml
/// </summary>
public partial class AmRunScriptPage : Page, IActionPage
{
    public AmRunScriptPage()
    {
        this.InitializeComponent();
    }

    public void Populate(IActionManagerHolder holder)
    {
        ContentTb.Text = holder.Content;
    }

    public IActionManagerHolder GetHolder()
    {
        return new RunScriptActionHolder() { ActionType = ActionManagerActionType.RunScript, Content = ContentTb.Text };
    }

    public bool IsValid
    {
        get { return !string.IsNullOrEmpty(ContentTb.Text); }
    }

    public Action RefreshUi { get; set; }

    private void Browse_OnClick(object sender, RoutedEventArgs e)
    {
        // The text changes and the refresh runs only when the dialog helper returns true;
        // otherwise the current path stays.
        if (GeneralToolHelpers.OpenFileDialogNew(out var filePath, "", "Select script", "Script files|*.cs", ".cs"))
        {
            ContentTb.Text = filePath;

            RefreshUi?.Invoke();
        }
    }
}
