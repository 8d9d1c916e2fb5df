/*
 * Bindable item holding one header string and exposing the INotifyPropertyChanged event; Header is
 * an auto-property, so assigning it raises no notification.
 */
using Helium.App.Models.Properties;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;

namespace Helium.App.Types;

public class HeaderItem : INotifyPropertyChanged
{
    public string Header { get; set; }

    #region Property changed interface implementation
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Raises PropertyChanged under the calling member's name unless one is passed; nothing happens
    /// when no handler is attached.
    /// </summary>
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged1([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion
}
