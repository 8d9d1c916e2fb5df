/*
 * Gives the general page fixed sample data for the designer: the service shows as running, with
 * one LAN address and one internet address listed. ServiceStatus and ServiceStyle are both
 * computed from IsServiceRunning each time they are read.
 */
using Streamer.Launcher.Annotations;
using Streamer.Launcher.Interfaces;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Streamer.Launcher.ViewModels.Design;

public class GeneralPageDesignViewModel : IViewModel, INotifyPropertyChanged
{
    public GeneralPageDesignViewModel()
    {
        IsServiceRunning = true;
        WebBrowserLanAddresses = new()
        {
            "http://192.168.0.1:3030"
        };

        WebBrowserInternetAddress = "http://203.0.113.10:3030";
    }

    public bool IsServiceRunning { get; set; }
    public string ServiceStatus => IsServiceRunning ? "Running" : "Not running";
    /// <summary>
    /// Looks the style up by key in the current application's resources; FindResource throws if the
    /// key isn't found, and Application.Current must exist when this is read.
    /// </summary>
    public Style ServiceStyle => (Style)global::System.Windows.Application.Current.FindResource(
        IsServiceRunning ? "GreatSuccessStyle" : "BigFailureStyle");

    public List<string> WebBrowserLanAddresses { get; set; }

    public string WebBrowserInternetAddress { get; set; }

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new(propertyName));
    }
}
