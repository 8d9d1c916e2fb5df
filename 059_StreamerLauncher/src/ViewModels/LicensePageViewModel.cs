using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Helium.Abstractions.Interfaces;
using Streamer.Launcher.Annotations;
using Streamer.Launcher.Commands.Base;
using Streamer.Launcher.Interfaces;
using Streamer.Launcher.Views.Windows;

namespace Streamer.Launcher.ViewModels;

/// <summary>
/// The licence page: whether Helium Streamer Premium is unlocked, and the unlock window.
/// </summary>
public class LicensePageViewModel : IViewModel, INotifyPropertyChanged
{
    private readonly IImLicenseManager _licenseManager;
    private ICommand _unlockCommand;

    public LicensePageViewModel(IImLicenseManager licenseManager)
    {
        _licenseManager = licenseManager;
    }

    public bool IsLicensed => _licenseManager.IsLicensed;

    public string ApplicationVersion => Assembly.GetExecutingAssembly().GetName().Version?.ToString();

    /// <summary>
    /// The unlock window validates and registers the details; the page then shows the licence state.
    /// </summary>
    public ICommand UnlockCommand => _unlockCommand ??= new RelayCommand(() =>
    {
        new UnlockWindow().ShowDialog();
        OnPropertyChanged(nameof(IsLicensed));
    }, () => !IsLicensed);

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new(propertyName));
    }
}
