/*
 * Holds the album containers for a picture-download view, derives a filtered DisplayAlbums list
 * from PictureFilter, and keeps a status-bar text of shown and selected counts in step with it.
 * Setting PictureFilter rebuilds DisplayAlbums, and setting DisplayAlbums refreshes the status
 * text, so Albums must be assigned before the filter is set or UpdateDisplayAlbums is called. The
 * selection commands act on all albums, not just the displayed ones, and then refresh the counts.
 * Saving runs on a worker task while IsBusy is true, and IsBusy also drives the SetAnimationState
 * callback.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.IO;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Types;
using Telerik.Windows.Controls;
using System.Threading.Tasks;
using Helium.App.Models.Helpers;
using Helium.App.Types;

namespace Helium.App.Features.DownloadAlbumPictures
{
    #region ViewModels

    public class DownloadAlbumPicturesVm : ViewModelBase
    {
        #region Properties

        private PictureFilters _pictureFilter;
        private ObservableCollection<AlbumDownloadContainer> _albums;
        private ObservableCollection<AlbumDownloadContainer> _displayAlbums;
        private string _statusbarText;
        private bool _isBusy;

        public PictureFilters PictureFilter
        {
            get => _pictureFilter;
            set
            {
                _pictureFilter = value;
                OnPropertyChanged(() => PictureFilter);
                UpdateDisplayAlbums();
            }
        }
        public ObservableCollection<AlbumDownloadContainer> Albums
        {
            get => _albums;
            set
            {
                _albums = value;
                OnPropertyChanged(() => Albums);
            }
        }

        public ObservableCollection<AlbumDownloadContainer> DisplayAlbums
        {
            get => _displayAlbums;
            set
            {
                _displayAlbums = value;
                OnPropertyChanged(() => DisplayAlbums);
                // Every new displayed list recomputes the status text, which enumerates the
                // collection, so the value assigned here must not be null.
                updateStatusbarText();
            }
        }

        /// <summary>
        /// Builds a new collection from Albums for the current filter: None keeps every album,
        /// NoPictures keeps those whose AlbumPicturePath is null or empty, and Pictures keeps the
        /// rest. Assigning through the DisplayAlbums setter raises the change and updates the
        /// status bar. A filter value outside these three leaves DisplayAlbums unchanged.
        /// </summary>
        public void UpdateDisplayAlbums()
        {
            switch (PictureFilter)
            {
                case PictureFilters.None:
                    DisplayAlbums = Albums.ToObservableCollection();
                    break;
                case PictureFilters.NoPictures:
                    DisplayAlbums = Albums.Where(x => string.IsNullOrEmpty(x.Album.AlbumPicturePath)).ToObservableCollection();
                    break;
                case PictureFilters.Pictures:
                    DisplayAlbums = Albums.Where(x => !string.IsNullOrEmpty(x.Album.AlbumPicturePath)).ToObservableCollection();
                    break;
            }
        }

        public string StatusbarText
        {
            get => _statusbarText;
            set
            {
                _statusbarText = value;
                OnPropertyChanged(() => StatusbarText);
            }
        }

        public RelayCommand SelectAllCommand { get; }
        public RelayCommand SelectNoneCommand { get; }
        public RelayCommand SelectAllWithoutPicturesCommand { get; }
        public RelayCommand SaveChangesCommand { get; }
        public RelayCommand CheckedCommand { get; }
        #endregion

        #region Constructor
        public DownloadAlbumPicturesVm()
        {
            SelectAllCommand = new RelayCommand(SelectAllExecute);
            SelectNoneCommand = new RelayCommand(SelectNoneExecute);
            SelectAllWithoutPicturesCommand = new RelayCommand(SelectAllWithoutPicturesExecute);
            SaveChangesCommand = new RelayCommand(SaveChangesExecute);
            CheckedCommand = new RelayCommand(CheckedExecute);
        }

        #endregion
        #region Commands

        private void SelectAllExecute(object param)
        {
            foreach (var album in _albums)
            {
                album.IsSelected = true;
            }
            updateStatusbarText();
        }

        private void SelectNoneExecute(object param)
        {
            foreach (var album in _albums)
            {
                album.IsSelected = false;
            }
            updateStatusbarText();
        }

        /// <summary>
        /// Selects exactly the albums with no picture path and deselects every other one, so
        /// earlier manual picks are overwritten.
        /// </summary>
        private void SelectAllWithoutPicturesExecute(object param)
        {
            foreach (var album in _albums)
            {
                var fileName = Path.GetFileName(album.Album.AlbumPicturePath);
                album.IsSelected = string.IsNullOrEmpty(album.Album.AlbumPicturePath);
            }
            updateStatusbarText();
        }

        /// <summary>
        /// Handles each changed album. When neither HasResults nor HasNoResults is set, the
        /// container's ActivePictureFile is written. Otherwise the result at SelectedIndex is
        /// written if the index lies within Results, and that downloaded file is then deleted. Only
        /// the existence check and deletion sit inside the try, so an error there is logged and the
        /// loop goes on to the next album.
        /// </summary>
        private async void SaveChangesExecute(object param)
        {
            // IsBusy is raised before the worker starts and cleared after it is awaited, so the
            // animation callback receives true and then false.
            IsBusy = true;
            await Task.Run(() =>
            {
                if (_albums != null)
                {
                    foreach (var album in _albums)
                    {
                        if (album != null && album.IsChanged)
                        {
                            if (!album.HasNoResults && !album.HasResults)
                            {
                                SelectPictureFileHelper.UpdateAlbumPicture(album.Album, album.ActivePictureFile, null, null);
                            }
                            else
                            {
                                if (album.SelectedIndex < album.Results.Count)
                                {
                                    SelectPictureFileHelper.UpdateAlbumPicture(album.Album, album.Results[album.SelectedIndex],null, null);
                                    try
                                    {
                                        if (File.Exists(album.Results[album.SelectedIndex]))
                                        {
                                            File.Delete(album.Results[album.SelectedIndex]);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        ServiceLocator.Instance.Log.Error($"Could not update album picture (SaveChangesExecute)\nMessage:{ex.Message}\nStack:{ex.StackTrace}");
                                    }
                                }
                            }
                        }
                    }
                }
            });
            IsBusy = false;
        }

        /// <summary>
        /// Counts only over DisplayAlbums, so selected albums hidden by the filter are left out.
        /// With 12 displayed albums of which 3 are selected, the translated format receives 12 as
        /// its first argument and 3 as its second.
        /// </summary>
        private void updateStatusbarText()
        {
            var selectedCount = _displayAlbums.Where(x => x.IsSelected).Count();
            StatusbarText = String.Format(TranslationHelper.GetString("DlAlbumsStatusBar"), _displayAlbums.Count, selectedCount);
        }

        /// <summary>
        /// Runs when an item's check state changes, so the selected count stays current.
        /// </summary>
        private void CheckedExecute(object param)
        {
            updateStatusbarText();
        }

        #endregion


        /// <summary>
        /// Returns albums caught mid-download to Pending; other states such as Downloaded or
        /// Nomatch are kept.
        /// </summary>
        public void ResetDownloadState()
        {
            foreach (var cont in _albums)
            {
                if(cont.DownloadState == PictureDownloadStates.Downloading)
                {
                    cont.DownloadState = PictureDownloadStates.Pending;
                }
            }
        }

        public Action<bool> SetAnimationState { get; set; }
        /// <summary>
        /// Each set passes the new value to SetAnimationState, which must already be assigned.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                OnPropertyChanged(() => IsBusy);
                SetAnimationState.Invoke(IsBusy);
            }
        }
    }

    #endregion
}
