using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Commands;
using Helium.App.Types;

namespace Helium.App.UserControls
{
    /// <summary>The picture box of the artist, label and tag editors: shows <see cref="Source"/> scaled to fit.
    /// With <see cref="PictureSelectedAction"/> set it also takes a picture: Change / Paste on its context menu, or a
    /// dropped file or link.</summary>
    public class ImageUserControl : UserControl
    {
        private readonly Image _image = new Image { Stretch = Stretch.Uniform };
        private Action<string> _pictureSelectedAction;

        public ImageUserControl()
        {
            Content = _image;
        }

        public ImageSource Source
        {
            get => _image.Source;
            set => _image.Source = value;
        }

        /// <summary>
        /// Shows a picture file (read at once, so the file is not held open); none for a missing file.
        /// </summary>
        public void ShowFile(string file)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                Source = null;
                return;
            }

            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.UriSource = new Uri(file);
            bitmap.EndInit();
            Source = bitmap;
        }

        /// <summary>
        /// Receives the picture file the user picks, pastes or drops.
        /// </summary>
        public Action<string> PictureSelectedAction
        {
            get => _pictureSelectedAction;
            set
            {
                _pictureSelectedAction = value;
                AllowDrop = value != null;
                if (value == null)
                {
                    ContextMenu = null;
                    return;
                }

                var change = new MenuItem { Header = TranslationHelper.GetString("ChangePicture") };
                change.Click += (_, _) => Select(SelectPictureFileHelper.SelectFile(string.Empty));
                var paste = new MenuItem { Header = TranslationHelper.GetString("PastePicture") };
                paste.Click += (_, _) => Select(ClipboardHelper.ClipboardImageToFile());
                ContextMenu = new ContextMenu { Items = { change, paste } };
            }
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            if (_pictureSelectedAction != null)
            {
                GeneralAppHelpers.ProcessDrop(e.Data, new RelayCommand(p => Select(((DropHelper)p).Filename)), 0);
            }
        }

        private void Select(string file)
        {
            if (!string.IsNullOrEmpty(file) && File.Exists(file))
            {
                _pictureSelectedAction?.Invoke(file);
            }
        }
    }
}
