using System.Windows.Controls;
using System.Windows.Media;

namespace Helium.App.UserControls
{
    /// <summary>The picture box of the artist, label and tag editors: shows <see cref="Source"/> scaled to fit.</summary>
    public class ImageUserControl : UserControl
    {
        private readonly Image _image = new Image { Stretch = Stretch.Uniform };

        public ImageUserControl()
        {
            Content = _image;
        }

        public ImageSource Source
        {
            get => _image.Source;
            set => _image.Source = value;
        }
    }
}
