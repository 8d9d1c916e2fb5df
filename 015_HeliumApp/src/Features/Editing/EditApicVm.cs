/*
 * Keeps the list of pictures to embed in an audio file's tags and lets the user add, edit, paste,
 * download, save, view and remove them through commands. EditApicItem is one bindable entry whose
 * setters keep a picture-type display name and a width-by-height text in step. Populate fills the
 * list from picture frames, writing frames to files when needed, and every added picture has its
 * pixel size read from its file. Files the user chose are kept in a case-insensitive set;
 * ClearPictures deletes the other listed files that still exist, and Populate calls it before
 * emptying the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq.Expressions;
using System.Windows;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Types;
using Helium.Models;
using ZalreLia.Abstractions.Helpers;
using ZalreLia.Abstractions.Types;
using Telerik.Windows.Controls;
using Clipboard = System.Windows.Clipboard;
using MessageBox = System.Windows.MessageBox;

namespace Helium.App.Features.Editing
{
    public class EditApicItem : ViewModelBase
    {
        private string _filename;
        private string _description;
        private ImPictureTypes _pictureType;
        private string _pictureTypeString;
        private int _width;
        private int _height;
        private string _pictureSize;

        public string Filename
        {
            get => _filename;
            set
            {
                _filename = value;
                OnPropertyChanged(() => Filename);
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                OnPropertyChanged(() => Description);
            }
        }

        public ImPictureTypes PictureType
        {
            get => _pictureType;
            set
            {
                _pictureType = value;
                // The display text is set before the PictureType notification, so a listener
                // reacting to PictureType already sees the matching text.
                PictureTypeString = TagHelpers.PictureTypeDisplayName(_pictureType); 
                OnPropertyChanged(() => PictureType);
            }
        }

        public string PictureTypeString
        {
            get => _pictureTypeString;
            set
            {
                _pictureTypeString = value;
                OnPropertyChanged(() => PictureTypeString);
            }
        }

        public int Width
        {
            get => _width;
            set
            {
                _width = value;
                OnPropertyChanged(() => Width);
                // Both dimension setters rebuild the text from the two current values, so setting
                // Width 640 and then Height 480 gives 640*0 pixels and then 640*480 pixels.
                PictureSize = $"{Width}*{Height} pixels";
            }
        }

        public int Height
        {
            get => _height;
            set
            {
                _height = value;
                OnPropertyChanged(() => Height);
                PictureSize = $"{Width}*{Height} pixels";
            }
        }

        public string PictureSize
        {
            get => _pictureSize;
            set
            {
                _pictureSize = value;
                OnPropertyChanged(() => PictureSize);
            }
        }
    }

    public class EditApicVm : ViewModelBase
    {
        private string _sourceFile;
        private string _album;
        private string _artist;
        private AudioFileTypes _fileType;
        private EditApicItem _selectedItem;
        /// <summary>
        /// Paths of files the user picked, compared ignoring case, which ClearPictures never
        /// deletes. Extracted, pasted and downloaded pictures are not added here.
        /// </summary>
        private readonly HashSet<string> _userFiles = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Optional source of album and artist names for the download command; when it is unset or
        /// returns null, the names given to Populate are used.
        /// </summary>
        public Func<PluginAlbumInfo> GetPluginInput { get; set; }

        public RelayCommand AddPictureCommand { get; }

        public RelayCommand EditPictureCommand { get; }

        public RelayCommand PastePictureCommand { get; }

        public RelayCommand DeletePictureCommand { get; }
        
        public RelayCommand ViewOriginalCommand { get; }

        public RelayCommand SavePictureCommand { get; }

        public RelayCommand DownloadPictureCommand { get; }

        public EditApicItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                OnPropertyChanged(() => SelectedItem);
            }
        }

        /// <summary>
        /// Set by the view. Edit and delete use this index rather than SelectedItem, so both have
        /// to refer to the same entry.
        /// </summary>
        public int SelectedIndex { get; set; }

        private ObservableCollection<EditApicItem> _pictures = new();
   
        public EditApicVm()
        {
            AddPictureCommand = new RelayCommand(AddPictureExecute);
            // Edit, delete, save and view-original are enabled only while an item is selected.
            EditPictureCommand = new RelayCommand(EditPictureExecute, () => SelectedItem != null);
            DeletePictureCommand = new RelayCommand(DeletePictureExecute, () => SelectedItem != null);
            SavePictureCommand = new RelayCommand(SavePictureExecute, () => SelectedItem != null);
            ViewOriginalCommand = new RelayCommand(_ =>
            {
                // Opens the picture file in the system's default application for its type.
                GeneralAppHelpers.OpenDefaultApp(SelectedItem.Filename);
            }, () => SelectedItem != null);
            PastePictureCommand = new RelayCommand(PastePictureExecute);
            DownloadPictureCommand = new RelayCommand(DownloadPictureExecute);
        }

        public ObservableCollection<EditApicItem> Pictures
        {
            get => _pictures;
            set
            {
                _pictures = value;
                OnPropertyChanged(() => Pictures);
            }
        }

        /// <summary>
        /// Deletes the picture files from disk, except files the user picked, but does not empty the list. A file that is locked
        /// is skipped without notice.
        /// </summary>
        public void ClearPictures()
        {
            if (_pictures != null)
            {
                foreach (var picture in _pictures)
                {
                    // Skips files that no longer exist and any path in _userFiles, whatever its
                    // case.
                    if (File.Exists(picture.Filename) && !_userFiles.Contains(picture.Filename))
                    {
                        try
                        {
                            File.Delete(picture.Filename);
                        }
                        catch (IOException)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores album and artist for later downloads, deletes the previous list's files, then
        /// rebuilds the list from the frames; null frames leave the list empty.
        /// </summary>
        public void Populate(List<ImPictureFrame> frames, AudioFileTypes fileType, string sourceFile, string album, string artist)
        {
            _album = album;
            _artist = artist;

            // Has to run before Pictures.Clear, because it finds the files to delete by walking
            // the current list.
            ClearPictures();

            _fileType = fileType;
            _sourceFile = sourceFile;
            Pictures.Clear();

            var filename = string.Empty;

            if (frames == null)
            {
                return;
            }

            foreach (var frame in frames)
            {
                try
                {
                    var ei = new EditApicItem
                    {
                        Filename = File.Exists(frame.LocalFile) ? frame.LocalFile : frame.SaveToFile(),
                        Description = frame.Description
                    };

                    // If reading the frame's picture type throws, the entry falls back to Other
                    // instead of being dropped.
                    try
                    {
                        ei.PictureType = frame.PictureType;
                    }
                    catch
                    {
                        ei.PictureType = ImPictureTypes.Other;
                    }

                    filename = ei.Filename;

                    // Pixel width and height come from decoding the file; a missing, malformed or
                    // unsupported image throws one of the exceptions caught below.
                    var frm = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(ei.Filename), System.Windows.Media.Imaging.BitmapCreateOptions.DelayCreation, System.Windows.Media.Imaging.BitmapCacheOption.OnLoad);
                    ei.Width = frm.PixelWidth;
                    ei.Height = frm.PixelHeight;

                    _pictures.Add(ei);
                }
                catch (FileNotFoundException ex)
                {
                    ServiceLocator.Instance.Log.Warning("Unable to add APIC(FileFormat): " + ex.Message + " file:" + filename);
                }
                catch (FileFormatException ex)
                {
                    ServiceLocator.Instance.Log.Warning("Unable to add APIC(FileFormat): " + ex.Message + " file:" + filename);
                }
                catch (NotSupportedException ex)
                {
                    ServiceLocator.Instance.Log.Warning("Unable to add APIC(NotSupported): " + ex.Message + " file:" + filename);
                }
                catch (UriFormatException ex)
                {
                    ServiceLocator.Instance.Log.Warning("Unable to add APIC(Url): " + ex.Message + " file:" + filename);
                }
            }
        }

        public void AddPictureFromFile(string filename)
        {
            // Recorded before the image is read, so ClearPictures will not delete it. A load
            // failure here is not caught and reaches the caller.
            _userFiles.Add(filename);
            var ei = new EditApicItem
            {
                Description = "No description",
                Filename = filename,
                PictureType = ImPictureTypes.Other
            };

            var frm = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(ei.Filename), System.Windows.Media.Imaging.BitmapCreateOptions.DelayCreation, System.Windows.Media.Imaging.BitmapCacheOption.OnLoad);
            ei.Width = frm.PixelWidth;
            ei.Height = frm.PixelHeight;

            _pictures.Add(ei);

            // A notification for Pictures itself, in addition to the collection's own change
            // event.
            OnPropertyChanged(() => Pictures);
        }

        private void AddPictureExecute(object param)
        {
            // A new entry starts with an empty description and the first picture type.
            var win = new EditPictureWindow
            {
                Description = {Text = string.Empty},
                ComboBox = {SelectedIndex = 0}
            };

            // For FLAC the type controls are disabled, so the combo stays at index 0.
            if (_fileType == AudioFileTypes.FLAC)
            {
                win.DisableTypeControls();
            }

            win.SourceFile = _sourceFile;

            win.ShowDialog();
            // Nothing is added unless the dialog was confirmed and the chosen path exists.
            if (win.DialogResult.GetValueOrDefault() && File.Exists(win.FileName.Text))
            {
                try
                {
                    // The picture type is the combo box index cast to the enum, so each combo
                    // position maps to the enum value with the same number. A decoding failure is
                    // swallowed and the picture is not added.
                    var ei = new EditApicItem
                    {
                        Description = win.Description.Text,
                        Filename = win.FileName.Text,
                        PictureType = (ImPictureTypes)win.ComboBox.SelectedIndex
                    };
                    _userFiles.Add(ei.Filename);

                    var frm = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(ei.Filename), System.Windows.Media.Imaging.BitmapCreateOptions.DelayCreation, System.Windows.Media.Imaging.BitmapCacheOption.OnLoad);
                    ei.Width = frm.PixelWidth;
                    ei.Height = frm.PixelHeight;

                    _pictures.Add(ei);

                    OnPropertyChanged(() => Pictures);
                }
                catch 
                {
                }
            }
        }

        private void EditPictureExecute(object param)
        {
            try
            {
                // An out-of-range index, such as -1 after a delete, throws and is swallowed by the
                // catch below, so no window opens.
                var ei = _pictures[SelectedIndex];
                var win = new EditPictureWindow
                {
                    Description =
                    {
                        Text = ei.Description
                    },
                    FileName =
                    {
                        Text = ei.Filename
                    },
                    ComboBox =
                    {
                        SelectedIndex = (int)ei.PictureType
                    }
                };

                if(_fileType == AudioFileTypes.FLAC)
                {
                    win.DisableTypeControls();
                }

                win.ShowDialog();
                if (win.DialogResult.GetValueOrDefault())
                {
                    ei.Description = win.Description.Text;
                    // A changed path is recorded as a user file so that ClearPictures will not
                    // delete it.
                    if (!string.Equals(ei.Filename, win.FileName.Text, StringComparison.OrdinalIgnoreCase))
                    {
                        _userFiles.Add(win.FileName.Text);
                    }
                    ei.Filename = win.FileName.Text;

                    // The size is read again because the entry may now point at a different file.
                    var frm = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(ei.Filename), System.Windows.Media.Imaging.BitmapCreateOptions.DelayCreation, System.Windows.Media.Imaging.BitmapCacheOption.OnLoad);
                    ei.Width = frm.PixelWidth;
                    ei.Height = frm.PixelHeight;

                    ei.PictureType = (ImPictureTypes)win.ComboBox.SelectedIndex;

                    OnPropertyChanged(() => Pictures);
                }
            }
            catch 
            {
            }
        }

        private void DeletePictureExecute(object param)
        {
            // Only the list entry is removed; the file itself is not touched here.
            _pictures.RemoveAt(SelectedIndex);
            SelectedIndex = -1;
        }

        private void SavePictureExecute(object param)
        {
            // The current file's extension goes to the save dialog as its default. An existing
            // target is overwritten, and copy errors are only logged.
            var ext = Path.GetExtension(SelectedItem.Filename);

            if (GeneralToolHelpers.SaveFileDialogNew(out var fileName, string.Empty, string.Empty, 
                    "All supported files|*.png;*.jpeg;*.jpg;*.gif|JPEG Files (*.jpeg,*.jpg)|*.jpeg;*.jpg|PNG Files (*.png)|*.png|GIF Files (*.gif)|*.gif", ext))
            {
                try
                {
                    File.Copy(SelectedItem.Filename, fileName, true);
                }
                catch (Exception ex)
                {
                    ServiceLocator.Instance.Log.Warning("Unable to save picture: " + fileName + ", " + ex.Message);
                }
            }
        }

        private void PastePictureExecute(object param)
        {
            try
            {
                // An empty clipboard ends the paste early; GetFormats(true) also counts formats
                // the data can be converted to.
                var formats = Clipboard.GetDataObject()?.GetFormats(true);
                if (formats == null || formats.Length == 0)
                {
                    return;
                }

                // The helper writes the clipboard image to a file and returns its path, and an
                // empty result adds nothing. The path is not recorded as a user file, so a later
                // ClearPictures deletes it.
                var fileName = ClipboardHelper.ClipboardImageToFile();
                if (!string.IsNullOrEmpty(fileName))
                {
                    var ei = new EditApicItem
                    {
                        Description = string.Empty,
                        Filename = fileName,
                        PictureType = ImPictureTypes.Other
                    };

                    var frm = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(ei.Filename), System.Windows.Media.Imaging.BitmapCreateOptions.DelayCreation, System.Windows.Media.Imaging.BitmapCacheOption.OnLoad);
                    ei.Width = frm.PixelWidth;
                    ei.Height = frm.PixelHeight;

                    _pictures.Add(ei);

                    OnPropertyChanged(() => Pictures);
                }
            }
            catch
            {
            }
        }
        
        private async void DownloadPictureExecute(object param)
        {
            // Being async void, this method has to catch exceptions itself; any failure, including
            // in the awaited download, is swallowed.
            try
            {
                // Names from GetPluginInput take precedence over those stored by Populate.
                var input = GetPluginInput?.Invoke();
                HeliumAlbum album;
                if (input != null)
                {
                    album = new HeliumAlbum { AlbumName = input.AlbumName, AlbumArtist = input.AlbumArtist };
                }
                else
                {
                    album = new HeliumAlbum { AlbumName = _album, AlbumArtist = _artist };
                }

                // A null result or a missing file adds nothing. Like a pasted picture, the
                // downloaded file is not a user file, so ClearPictures can delete it.
                var pi = await PluginHelper.DownloadAlbumPictureAsync(album);
                if (pi != null)
                {
                    if (System.IO.File.Exists(pi.Filename))
                    {
                        var ei = new EditApicItem
                        {
                            Description = string.Empty,
                            Filename = pi.Filename,
                            PictureType = ImPictureTypes.Other
                        };

                        var frm = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(ei.Filename), System.Windows.Media.Imaging.BitmapCreateOptions.DelayCreation, System.Windows.Media.Imaging.BitmapCacheOption.OnLoad);
                        ei.Width = frm.PixelWidth;
                        ei.Height = frm.PixelHeight;

                        _pictures.Add(ei);

                        OnPropertyChanged(() => Pictures);
                    }
                }
            }
            catch
            {
            }
        }
    }
}
