using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Helium.App.UserControls
{
    /// <summary>
    /// Five stars showing <see cref="Value"/> (0 to 5, halves shown as a full star) in gold, the rest in gray; a click on
    /// star n sets the value to n, a click on the set star clears it. The theatre mode binds the playing track's rating
    /// to it; <see cref="IMRatingFilter"/> is the browse pages' filter on it.
    /// </summary>
    public class IMRating : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double), typeof(IMRating), new PropertyMetadata(0.0, (d, _) => ((IMRating)d).ValueChanged()));

        private readonly Button[] _stars = new Button[5];

        public IMRating()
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

        /// <summary>The rating in stars (0 to 5, 0 = none).</summary>
        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        protected virtual void OnValueChanged()
        {
        }

        private void ValueChanged()
        {
            ShowValue();
            OnValueChanged();
        }

        private void ShowValue()
        {
            for (int i = 0; i < _stars.Length; i++)
                _stars[i].Foreground = i < Value ? Brushes.Gold : Brushes.Gray;
        }
    }
}
