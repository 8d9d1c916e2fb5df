/*
 * Backs the library-update panel: a list of folders with selection flags, commands to tick all or
 * none, add or remove sync paths through GeneralBusiness, clear the list, start the update through
 * IUpdateLibraryApp, and housekeep stored add folders on a background task. The owner supplies two
 * callbacks: TogglePanelAction, called on every IsBusy change, and UpdateFolderAction, called to
 * reload the folders after a path is added or housekeeping ends. Folders is the shared state read
 * by the selection commands, SelectedFolders and the command enable conditions.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Helium.App.Dialogs;
using Helium.App.Helpers;

using Helium.App.Models;
using Telerik.Windows.Controls;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;

namespace Helium.App.ViewModels
{
    public class UpdateLibraryVm : ViewModelBase
    {
        private bool _isBusy;
        private readonly IUpdateLibraryApp _updateLibrary;


        /// <summary>
        /// Must be assigned before IsBusy is set, since the setter invokes it without a null check.
        /// </summary>
        public Action TogglePanelAction { get; set; }
        /// <summary>
        /// Reloads the folder list; it must be assigned before AddPathExecute or the housekeeping
        /// command runs.
        /// </summary>
        public Action UpdateFolderAction { get; set; }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged(() => IsBusy);
                TogglePanelAction();
            }
        }

        public RelayCommand AddCommand { get; private set; }
        public RelayCommand RemovePathCommand { get; private set; }
        public RelayCommand AddPathCommand { get; private set; }
        public RelayCommand RemoveCommand { get; private set; }
        public RelayCommand ClearCommand { get; private set; }
        public RelayCommand PerformUpdateCommand { get; private set; }

        public AddToDbFolderContainer SelectedItem { get; set; }
        public RelayCommand SelectAllCommand { get; private set; }
        public RelayCommand SelectNoneCommand { get; private set; }

        public RelayCommand HousekeepCommand { get; private set; }

        public UpdateLibraryVm(IUpdateLibraryApp updateLibrary)
        {
            _updateLibrary = updateLibrary;
            AddCommand = new RelayCommand(DoAddFolder);
            RemoveCommand = new RelayCommand(DoRemoveFolder, () => SelectedItem != null);
            ClearCommand = new RelayCommand(DoClearFolders, () => Folders.Count > 0);
            // Update is enabled only while at least one folder is ticked; SelectedFolders rebuilds
            // its list on each check.
            PerformUpdateCommand = new RelayCommand(DoPerformUpdate, () => SelectedFolders.Count > 0);
            RemovePathCommand = new RelayCommand(RemovePathExecute, () => SelectedItem != null);
            AddPathCommand = new RelayCommand(AddPathExecute);
            SelectAllCommand = new RelayCommand(SelectAllExecute);
            SelectNoneCommand = new RelayCommand(SelectNoneExecute);

            ((App)Application.Current).ClearAddUpdateInformation();

            // After confirmation, IsBusy brackets the work: the housekeeping runs on a thread-pool
            // task so the UI stays responsive, then the folder list is reloaded before IsBusy is
            // cleared.
            HousekeepCommand = new RelayCommand(async (o) =>
            {
                if (MessageBoxWindow.ShowMessageQuery(TranslationHelper.GetString("HousekeepPaths"), "", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    IsBusy = true;

                    await System.Threading.Tasks.Task.Run(() =>
                    {
                        ServiceLocator.Instance.TrackViewBusiness.HousekeepAddFolders(null);
                    });

                    UpdateFolderAction.Invoke();

                    IsBusy = false;
                }
            });
        }

        private void SelectAllExecute(object param)
        {
            foreach (var folder in Folders)
            {
                folder.Selected = true;
            }
        }

        private void SelectNoneExecute(object param)
        {
            foreach (var folder in Folders)
            {
                folder.Selected = false;
            }
        }

        private void AddPathExecute(object param)
        {
            var dialog = new WPFFolderBrowser.WPFFolderBrowserDialog(TranslationHelper.GetString("SelectFolder"));
            var result = dialog.ShowDialog();
            // Only a true result adds a path; a cancelled dialog returns false or null.
            if (result == true)
            {
                var b = new Business.GeneralBusiness();
                b.AddAddPath(dialog.FileName);
                UpdateFolderAction();
            }
        }

        private void RemovePathExecute(object param)
        {
            // The confirm is asynchronous, so the deletion runs in the callback, only on a true
            // result, and SelectedItem is read at that moment.
            RadWindow.Confirm(TranslationHelper.GetString("RemoveSelectedSyncItem"), (s, args) =>
            {
                if (args.DialogResult == true)
                {
                    // The path is deleted by id, then the row with that id is removed from
                    // Folders; if no row matches, Remove gets null and the list is unchanged.
                    var removeId = SelectedItem.Id;
                    var b = new Business.GeneralBusiness();
                    b.DeleteSyncPath(removeId);

                    var deleteFolder = _folders.FirstOrDefault(x => x.Id == removeId);
                    Folders.Remove(deleteFolder);
                }
            });
        }

        private void DoPerformUpdate(object parameters)
        {
            _updateLibrary.StartUpdateOperation();
        }

        /// <summary>
        /// Built fresh on every read, in Folders order, from each ticked folder's FullPath; e.g.
        /// three folders with the first and third ticked give two paths.
        /// </summary>
        public List<string> SelectedFolders
        {
            get
            {
                var toAdd = new List<string>();
                foreach (var folder in Folders)
                {
                    if (folder.Selected)
                        toAdd.Add(folder.FullPath);
                }
                return toAdd;
            }
        }

        private ObservableCollection<AddToDbFolderContainer> _folders = new ObservableCollection<AddToDbFolderContainer>();
        public ObservableCollection<AddToDbFolderContainer> Folders
        {
            get { return _folders; }
            set { _folders = value; OnPropertyChanged(() => Folders); }
        }

        private void DoClearFolders(object parameter)
        {
            Folders.Clear();
        }

        private void DoAddFolder(object parameter)
        {
        }

        private void DoRemoveFolder(object parameter)
        {
            // The parameter must be a boxed int and is matched against each row's Index, not its
            // position in Folders; no match leaves the list unchanged.
            var item = Folders.FirstOrDefault(f => f.Index == (int)parameter);
            if (item != null) Folders.Remove(item);
        }

        /// <summary>
        /// One row of the folder list; every settable property raises change notification.
        /// </summary>
        public class AddToDbFolderContainer : ViewModelBase
        {
            private string _fullPath;

            public string FullPath
            {
                get { return _fullPath; }
                set { _fullPath = value; OnPropertyChanged(() => FullPath); }
            }

            private int _index;

            public int Index
            {
                get { return _index; }
                set { _index = value; OnPropertyChanged(() => Index); }
            }

            private bool _selected;

            public bool Selected
            {
                get { return _selected; }
                set { _selected = value; OnPropertyChanged(() => Selected); }
            }

            private int _id;
            public int Id
            {
                get { return _id; }
                set { _id = value; OnPropertyChanged(() => Id); }
            }

            /// <summary>
            /// The last folder name of FullPath, computed on each read, e.g. C:\Music\Rock gives
            /// Rock.
            /// </summary>
            public string DisplayPath
            {
                get { return new System.IO.DirectoryInfo(FullPath).Name; }
            }
        }
    }
}
