/*
 * Code-behind for the update-check window; it only loads its markup.
 */
using System.Windows;

namespace Helium.App.Features.UpdateCheck;

public partial class UpdateCheckWindow
{
    public UpdateCheckWindow()
    {
        InitializeComponent ();
    }
}
