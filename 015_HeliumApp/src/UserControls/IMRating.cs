using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Helium.App.UserControls
{
    /// <summary>
    /// A rating shown as five stars: <see cref="Value"/> stars (0 to 5, halves shown as a full star) in gold, the rest in gray.
    /// </summary>
    public class IMRating : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double), typeof(IMRating), new PropertyMetadata(0.0, (d, _) => ((IMRating)d).ShowValue()));

        private readonly TextBlock[] _stars = new TextBlock[5];

        public IMRating()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            for (int i = 0; i < _stars.Length; i++)
            {
                _stars[i] = new TextBlock { Text = "\u2605", Margin = new Thickness(1, 0, 1, 0) };
                panel.Children.Add(_stars[i]);
            }
            Content = panel;
            ShowValue();
        }

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        private void ShowValue()
        {
            for (int i = 0; i < _stars.Length; i++)
                _stars[i].Foreground = i < Value ? Brushes.Gold : Brushes.Gray;
        }
    }
}
