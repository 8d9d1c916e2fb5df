using System;
using System.Windows.Controls;
using Helium.App.Models.Types;

namespace Helium.App.UserControls
{
    /// <summary>
    /// The picture filter of the album, artist and label pages: all items, only those with a picture, or only those
    /// without one. A change of choice raises <see cref="FilterChanged"/>; <see cref="SetFilterType"/> sets the choice
    /// without raising it (restoring a saved filter).
    /// </summary>
    public class PictureFilterUserControl : UserControl
    {
        private readonly ComboBox _combo = new ComboBox { MinWidth = 110 };
        private bool _silent;

        public event Action FilterChanged;

        public PictureFilterUserControl()
        {
            foreach (PictureFilters filter in Enum.GetValues(typeof(PictureFilters)))
                _combo.Items.Add(filter);
            _combo.SelectedItem = PictureFilters.None;
            _combo.SelectionChanged += (s, e) =>
            {
                if (!_silent) FilterChanged?.Invoke();
            };
            Content = _combo;
        }

        public PictureFilters PictureFilter => _combo.SelectedItem is PictureFilters filter ? filter : PictureFilters.None;

        public void SetFilterType(PictureFilters filter)
        {
            _silent = true;
            _combo.SelectedItem = filter;
            _silent = false;
        }
    }
}
