/*
 * Edits the text of a rename-files action: Populate loads a holder's Content into the text box,
 * GetHolder wraps the current text in a new holder typed RenameFiles, and IsValid requires
 * non-empty text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.App.Features.ActionManager.Holders;

namespace Helium.App.Features.ActionManager;

/// <summary>
/// Interaction logic for AmRenameFilesPage.xaml
/// </summary>
public partial class AmRenameFilesPage : Page, IActionPage
{
    public AmRenameFilesPage()
    {
        this.InitializeComponent();
    }

    public bool IsValid
    {
        get { return !string.IsNullOrEmpty(ContentTb.Text); }
    }

    public Action RefreshUi { get; set; }

    public void Populate(IActionManagerHolder holder)
    {
        ContentTb.Text = holder.Content;
    }

    public IActionManagerHolder GetHolder()
    {
        return new RunScriptActionHolder() { ActionType = ActionManagerActionType.RenameFiles, Content = ContentTb.Text };
    }

    private void ContentTb_OnKeyUp(object sender, KeyEventArgs e)
    {
        // Fires on every key release; the null-conditional call does nothing when no callback was
        // set.
        RefreshUi?.Invoke();
    }
}
