using System;
using System.Windows.Controls;

namespace Helium.App.Features.ActionManager;

/// <summary>
/// The page of the actions that take no options; always valid.
/// </summary>
public partial class AmBlankOptionPage : Page, IActionPage
{
    public AmBlankOptionPage()
    {
        InitializeComponent();
    }

    public bool IsValid => true;

    public Action RefreshUi { get; set; }
}
