/*
 * Code-behind for the webservice options page: the webservice controls are shown only in the
 * premium version, otherwise the unregistered notice is shown. Populate fills the port box from
 * the stored setting and lists this machine's IPv4 addresses. SaveSettings writes the port back,
 * and the button opens the port currently in the box.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Net;
using Helium.App.Helpers;
using Helium.App.Models;
using System.Net.Sockets;

namespace Helium.App.Features.Options.WebService
{
    /// <summary>
    /// Interaction logic for OptionsWebservicePage.xaml
    /// </summary>
    public partial class OptionsWebservicePage : Page, IOptionsPage
    {
        public string SearchContents { get; set; }

        public OptionsWebservicePage()
        {
            InitializeComponent();
            var isPremium = GeneralAppHelpers.IsPremiumVersion;
            UnregisteredGrid.Visibility = isPremium ? Visibility.Collapsed : Visibility.Visible;
            WsGrid.Visibility = isPremium ? Visibility.Visible : Visibility.Collapsed;
        }
        
        public void Populate()
        {
            PortUpDown.Value = HeliumGlobal.Instance.WebservicePort;
            try
            {
                // Resolves this machine's own host name; any exception here leaves IpText as it
                // was.
                var host = Dns.GetHostEntry(Dns.GetHostName());
                var addresses = new List<string>();
                foreach (var addressObj in host.AddressList)
                {
                    // IPv6 entries are skipped, so only IPv4 addresses are listed.
                    if (addressObj.AddressFamily == AddressFamily.InterNetworkV6)
                        continue;
                    var address = addressObj.ToString();
                    if (address.StartsWith("169.")) //link-local
                        continue;
                    addresses.Add(address);
                }
                IpText.Text = string.Join(",", addresses);
            }
            catch { }
        }

        public void SaveSettings()
        {
            // An empty port box keeps the stored port, as the Open port button also checks HasValue.
            if (PortUpDown.Value.HasValue)
                HeliumGlobal.Instance.WebservicePort = (int) PortUpDown.Value.Value;
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs ea)
        {
            // An empty port box makes the click do nothing.
            if (PortUpDown.Value.HasValue)
                try
                {
                    GeneralAppHelpers.OpenPort((int)PortUpDown.Value.Value);
                }
                catch { }
        }
    }
}
