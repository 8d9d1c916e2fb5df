/*
 * A RadWindow base that opens centred on its owner and carries a help address, or a function that
 * supplies one.
 */
using System;
using System.Windows;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls
{
    public class ImBaseWindow : RadWindow
    {
        public string HelpUrl { get; set; }

        public Func<string> GetHelpUrlFunc { get; set; }

        public ImBaseWindow()
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }
    }
}
