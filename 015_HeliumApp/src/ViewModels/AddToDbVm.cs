using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Helium.Abstractions.Constants;
using Helium.Abstractions.Models;
using Helium.App.Dal.Interfaces;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.Core.Utils;
using Helium.App.Helpers;
using Helium.Abstractions.Interfaces;
using Telerik.Windows.Controls;

namespace Helium.App.ViewModels
{
    /// <summary>
    /// The "add folders to the library" window: the folders to scan, the audio formats to take and the commands that
    /// start the add (through the window's <see cref="IAddToDbApp"/>) or close it.
    /// </summary>
    public class AddToDbVm : ViewModelBase
    {
        // The formats chosen last, kept for the next window of this session.
        private static List<string> _storedFormats;

        private readonly IAddToDbApp _app;
        private readonly ICollectionVolumeCache _collectionVolumeCache;
        private readonly IImLog _log;

        public Window Owner { get; set; }
        public event Action SetFocus;

        public ObservableCollection<AddToDbFolder> Folders { get; } = new ObservableCollection<AddToDbFolder>();
        public ObservableCollection<AddToDbFormat> Formats { get; } = new ObservableCollection<AddToDbFormat>();
        public AddToDbFolder SelectedItem { get; set; }

        public RelayCommand AddFolderCommand { get; private set; }
        public RelayCommand RemoveFolderCommand { get; private set; }
        public RelayCommand StartCommand { get; private set; }
        public RelayCommand CloseCommand { get; private set; }

        public AddToDbVm(IAddToDbApp app, ICollectionVolumeCache collectionVolumeCache, IImLog log)
        {
            _app = app;
            _collectionVolumeCache = collectionVolumeCache;
            _log = log;

            foreach (var extension in FileFilterConstants.AllAudioFilesFilterList)
                Formats.Add(new AddToDbFormat { Extension = extension, Selected = _storedFormats == null || _storedFormats.Contains(extension) });

            AddFolderCommand = new RelayCommand(AddFolderExecute);
            RemoveFolderCommand = new RelayCommand(RemoveFolderExecute, () => SelectedItem != null);
            StartCommand = new RelayCommand(async o => await _app.StartAddOperation(), () => Folders.Count > 0 && ActiveFileFilters.Count > 0);
            CloseCommand = new RelayCommand(o => _app.Close());
        }

        /// <summary>The extensions of the ticked formats.</summary>
        public List<string> ActiveFileFilters => Formats.Where(f => f.Selected).Select(f => f.Extension).ToList();

        /// <summary>The folders to scan, in list order.</summary>
        public List<string> RootFolders => Folders.OrderBy(f => f.Index).Select(f => f.FullPath).ToList();

        public void StoreSelectedFormats()
        {
            _storedFormats = ActiveFileFilters;
        }

        private void AddFolderExecute(object param)
        {
            var dialog = new WPFFolderBrowser.WPFFolderBrowserDialog(TranslationHelper.GetString("SelectFolder"));
            if (dialog.ShowDialog() != true) return;
            if (Folders.Any(f => string.Equals(f.FullPath, dialog.FileName, StringComparison.InvariantCultureIgnoreCase))) return;

            // The id of the library volume the folder lies on, 0 when it lies on none.
            var volume = _collectionVolumeCache.CollectionVolume.Values.FirstOrDefault(v =>
                !string.IsNullOrEmpty(v.Path) && dialog.FileName.StartsWith(v.Path, StringComparison.InvariantCultureIgnoreCase));
            _log.Debug("AddToDbVm: folder " + dialog.FileName);
            Folders.Add(new AddToDbFolder { FullPath = dialog.FileName, Index = Folders.Count, Selected = true, Id = volume?.Id ?? 0 });
            SetFocus?.Invoke();
        }

        private void RemoveFolderExecute(object param)
        {
            Folders.Remove(SelectedItem);
            SelectedItem = null;
        }
    }

    /// <summary>An audio format the add can take, ticked or not.</summary>
    public class AddToDbFormat
    {
        public string Extension { get; set; }
        public bool Selected { get; set; }
    }
}
