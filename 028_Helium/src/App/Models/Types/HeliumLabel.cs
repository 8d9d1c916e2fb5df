using System.ComponentModel;

namespace Helium.App.Models.Types
{
    /// <summary>
    /// A record label of the library as the label views and templates read it (one row of
    /// tblLabels with its country and parent label names). Only IsSelected and LabelImage raise
    /// PropertyChanged.
    /// </summary>
    public class HeliumLabel : INotifyPropertyChanged
    {
        private bool _isSelected;
        private string _labelImage;

        public int LabelId { get; set; }
        public string LabelName { get; set; }
        public int CountryId { get; set; }
        public string Country { get; set; }
        public string LabelUrl { get; set; }
        public string LabelPicturePath { get; set; }
        public string ContactInfo { get; set; }
        public string ParentLabel { get; set; }
        public int Formed { get; set; }
        public int Disbanded { get; set; }
        public string Profile { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        /// <summary>
        /// The picture shown: the cached copy of LabelPicturePath, or the default label image.
        /// </summary>
        public string LabelImage
        {
            get => _labelImage;
            set
            {
                _labelImage = value;
                OnPropertyChanged(nameof(LabelImage));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
