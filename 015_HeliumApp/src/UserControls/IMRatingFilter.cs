using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Helium.App.UserControls
{
    /// <summary>
    /// The rating filter of the album, artist, tracks and similar pages: five stars, a click on star n sets
    /// <see cref="Value"/> to n (a click on the set star clears it) and raises <see cref="OnRatingChanged"/>.
    /// </summary>
    public class IMRatingFilter : UserControl
    {
        private readonly Button[] _stars = new Button[5];
        private double _value;

        public event EventHandler OnRatingChanged;

        public IMRatingFilter()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            for (int i = 0; i < _stars.Length; i++)
            {
                int stars = i + 1;
                var button = new Button { Content = "\u2605", Padding = new Thickness(1, 0, 1, 0), BorderThickness = new Thickness(0), Background = Brushes.Transparent };
                button.Click += (s, e) => Value = Value == stars ? 0 : stars;
                _stars[i] = button;
                panel.Children.Add(button);
            }
            Content = panel;
            ShowValue();
        }

        /// <summary>The minimum rating in stars (0 to 5, 0 = no filter).</summary>
        public double Value
        {
            get => _value;
            set
            {
                if (_value == value) return;
                _value = value;
                ShowValue();
                OnRatingChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void ShowValue()
        {
            for (int i = 0; i < _stars.Length; i++)
                _stars[i].Foreground = i < _value ? Brushes.Gold : Brushes.Gray;
        }
    }
}
