/*
 * View model for picking a target audio format and an output folder for conversion. Setting
 * SelectedConversionComboItem, or closing the encoder options dialog, reads the shared encoder
 * settings from the service locator and refreshes SettingInfo with that format's display text.
 * OutputToSameFolder and the browse command work together: turning it on clears CanBrowse and
 * blocks folder selection. A format must be selected before UpdateSettingsUi or OptionsCommand
 * runs, because both read its Mode.
 */
using System.Collections.ObjectModel;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Helpers;
using Helium.Core.Utils;
using Helium.Core.Utils.Win.Convert;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Convert;

public class ConvertToVm : ViewModelBase
{
    /// <summary>
    /// Nine fixed choices, each pairing a shown label with the ConversionModes value used to look
    /// up encoder text.
    /// </summary>
    public ObservableCollection<ConversionComboItem> ConversionItems = new()
    {
        new ConversionComboItem { DisplayName = "FLAC", Mode = ConversionModes.FLAC },
        new ConversionComboItem { DisplayName = "M4A", Mode = ConversionModes.M4A },
        new ConversionComboItem { DisplayName = "MP3", Mode = ConversionModes.MP3 },
        new ConversionComboItem { DisplayName = "MP4", Mode = ConversionModes.MP4 },
        new ConversionComboItem { DisplayName = "Ogg", Mode = ConversionModes.Ogg },
        new ConversionComboItem { DisplayName = "Opus", Mode = ConversionModes.Opus },
        new ConversionComboItem { DisplayName = "WavPack", Mode = ConversionModes.WavPack },
        new ConversionComboItem { DisplayName = "Wave", Mode = ConversionModes.Wave },
        new ConversionComboItem { DisplayName = "WMA", Mode = ConversionModes.WMA },
    };
    private string _settingInfo;
    public string SettingInfo
    {
        get => _settingInfo;
        set
        {
            _settingInfo = value;
            OnPropertyChanged(() => SettingInfo);
        }
    }

    /// <summary>
    /// Gets its result the same way as the selection setter; a null selection throws when Mode is
    /// read.
    /// </summary>
    public void UpdateSettingsUi()
    {
        var settings = ServiceLocator.Instance.EncoderSettings;
        SettingInfo = settings.EncoderDisplayText(_selectedConversionComboItem.Mode);

    }
    private ConversionComboItem _selectedConversionComboItem;
    public ConversionComboItem SelectedConversionComboItem
    {
        get => _selectedConversionComboItem;
        set
        {
            _selectedConversionComboItem = value;
            OnPropertyChanged(() => SelectedConversionComboItem);
            // Re-deriving here keeps the summary in step with each new selection; a null value
            // fails at Mode.
            var settings = ServiceLocator.Instance.EncoderSettings;
            SettingInfo = settings.EncoderDisplayText(_selectedConversionComboItem.Mode);
        }
    }

    public RelayCommand OptionsCommand { get; }
    public RelayCommand BrowseCommand { get; }

    private bool _outputToSameFolder;

    public bool OutputToSameFolder
    {
        get => _outputToSameFolder;
        set
        {
            _outputToSameFolder = value;
            OnPropertyChanged(() => OutputToSameFolder);
            // CanBrowse is the inverse of OutputToSameFolder, so bound controls disable folder
            // browsing while same-folder output is on.
            CanBrowse = !_outputToSameFolder;
        }
    }

    public bool AddToLibrary { get; set; }
    private string _destPath;
    public string DestPath
    {
        get => _destPath;
        set
        {
            _destPath = value;
            OnPropertyChanged(() => DestPath);
        }
    }

    public ConvertToVm()
    {
        OptionsCommand = new RelayCommand(ExecuteOptions);
        // The can-execute check reads _outputToSameFolder directly rather than CanBrowse.
        BrowseCommand = new RelayCommand(DoBrowse, () => !_outputToSameFolder);
    }

    private bool _canBrowse;
    public bool CanBrowse
    {
        get => _canBrowse;
        set
        {
            _canBrowse = value;
            OnPropertyChanged(() => CanBrowse);
        }
    }

    private void DoBrowse(object parameter)
    {
        GeneralToolHelpers.SelectFolder(DestPath, folder =>
        {
            // For example, a chosen C:\Music is stored as C:\Music\.
            DestPath = FileSystemHelper.IncludeTrailingBackslash(folder);
        }, string.Empty);
    }

    private void ExecuteOptions(object parameter)
    {
        EncoderOptions window = new EncoderOptions();
        window.Populate(_selectedConversionComboItem.Mode, TalrofenHelpers.EncoderSettingsFile, false);
        window.ShowDialog();
        // ShowDialog blocks until the dialog closes, so the settings read here reflect anything it
        // changed.
        var settings = ServiceLocator.Instance.EncoderSettings;
        SettingInfo = settings.EncoderDisplayText(_selectedConversionComboItem.Mode);
    }
}
