/*
 * Holds a display name and an integer id. It declares change notification, but the auto-properties
 * never raise it; only a subclass calling OnPropertyChanged could.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Helium.App.Models.Properties;

namespace Helium.App.Models.Types
{
    public class AlbumReleaseYear : INotifyPropertyChanged
    {
        public string? DisplayName { get; set; }
        public int Id { get; set; }

        public event PropertyChangedEventHandler? PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
