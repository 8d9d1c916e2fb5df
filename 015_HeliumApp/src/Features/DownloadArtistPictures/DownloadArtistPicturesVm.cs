using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using Telerik.Windows.Controls;

namespace Helium.App.Features.DownloadArtistPictures
{
    /// <summary>
    /// The artists of the artist picture download window, as DownloadAlbumPicturesVm holds the
    /// albums of the album picture download window.
    /// </summary>
    public class DownloadArtistPicturesVm : ViewModelBase
    {
        private PictureFilters _pictureFilter;
        private ObservableCollection<ArtistDownloadContainer> _artists;
        private ObservableCollection<ArtistDownloadContainer> _displayArtists;
        private string _statusbarText;
        private bool _isBusy;

        public DownloadArtistPicturesVm()
        {
            SelectAllCommand = new RelayCommand(SelectAllExecute);
            SelectNoneCommand = new RelayCommand(SelectNoneExecute);
            SelectAllWithoutPicturesCommand = new RelayCommand(SelectAllWithoutPicturesExecute);
            SaveChangesCommand = new RelayCommand(SaveChangesExecute);
            CheckedCommand = new RelayCommand(CheckedExecute);
        }

        public RelayCommand SelectAllCommand { get; }
        public RelayCommand SelectNoneCommand { get; }
        public RelayCommand SelectAllWithoutPicturesCommand { get; }
        public RelayCommand SaveChangesCommand { get; }
        public RelayCommand CheckedCommand { get; }

        public Action<bool> SetAnimationState { get; set; }

        public PictureFilters PictureFilter
        {
            get => _pictureFilter;
            set
            {
                _pictureFilter = value;
                OnPropertyChanged(() => PictureFilter);
                UpdateDisplayArtists();
            }
        }

        public ObservableCollection<ArtistDownloadContainer> Artists
        {
            get => _artists;
            set
            {
                _artists = value;
                OnPropertyChanged(() => Artists);
            }
        }

        public ObservableCollection<ArtistDownloadContainer> DisplayArtists
        {
            get => _displayArtists;
            set
            {
                _displayArtists = value;
                OnPropertyChanged(() => DisplayArtists);
                UpdateStatusbarText();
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

        public void UpdateDisplayArtists()
        {
            if (_artists == null)
            {
                return;
            }

            DisplayArtists = PictureFilter switch
            {
                PictureFilters.NoPictures => Artists.Where(x => string.IsNullOrEmpty(x.Artist.ArtistPicturePath)).ToObservableCollection(),
                PictureFilters.Pictures => Artists.Where(x => !string.IsNullOrEmpty(x.Artist.ArtistPicturePath)).ToObservableCollection(),
                _ => Artists.ToObservableCollection()
            };
        }

        public void ResetDownloadState()
        {
            foreach (var artist in _artists)
            {
                if (artist.DownloadState == PictureDownloadStates.Downloading)
                {
                    artist.DownloadState = PictureDownloadStates.Pending;
                }
            }
        }

        private void SelectAllExecute(object param)
        {
            foreach (var artist in _artists)
            {
                artist.IsSelected = true;
            }
            UpdateStatusbarText();
        }

        private void SelectNoneExecute(object param)
        {
            foreach (var artist in _artists)
            {
                artist.IsSelected = false;
            }
            UpdateStatusbarText();
        }

        private void SelectAllWithoutPicturesExecute(object param)
        {
            foreach (var artist in _artists)
            {
                artist.IsSelected = string.IsNullOrEmpty(artist.Artist.ArtistPicturePath);
            }
            UpdateStatusbarText();
        }

        private async void SaveChangesExecute(object param)
        {
            IsBusy = true;
            await Task.Run(() =>
            {
                if (_artists == null)
                {
                    return;
                }

                foreach (var artist in _artists)
                {
                    if (artist == null || !artist.IsChanged)
                    {
                        continue;
                    }

                    // Neither flag set: no download finished, the picture chosen by hand is saved.
                    if (!artist.HasNoResults && !artist.HasResults)
                    {
                        SelectPictureFileHelper.UpdateArtistPicture(artist.Artist, PluginHelper.DownloadImageIfNeeded(artist.ActivePictureFile));
                        artist.IsChanged = false;
                    }
                    else if (artist.SelectedIndex >= 0 && artist.SelectedIndex < artist.Results.Count)
                    {
                        var file = PluginHelper.DownloadImageIfNeeded(artist.Results[artist.SelectedIndex]);
                        SelectPictureFileHelper.UpdateArtistPicture(artist.Artist, file);
                        artist.IsChanged = false;
                        try
                        {
                            if (File.Exists(file))
                            {
                                File.Delete(file);
                            }
                        }
                        catch (Exception ex)
                        {
                            ServiceLocator.Instance.Log.Error($"Could not update artist picture (SaveChangesExecute)\nMessage:{ex.Message}\nStack:{ex.StackTrace}");
                        }
                    }
                }
            });
            IsBusy = false;
        }

        private void CheckedExecute(object param)
        {
            UpdateStatusbarText();
        }

        private void UpdateStatusbarText()
        {
            var selectedCount = _displayArtists.Count(x => x.IsSelected);
            StatusbarText = string.Format(TranslationHelper.GetString("DlAlbumsStatusBar"), _displayArtists.Count, selectedCount);
        }
    }
}
