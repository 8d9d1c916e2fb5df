using System.Windows;
using System.Windows.Controls;

namespace Helium.App.UserControls
{
    /// <summary>
    /// The progress ring of the add-to-library, convert and remove dialogs: indeterminate while a step has no count,
    /// else the share of <see cref="UpdateProgress"/>'s current in its total, in percent.
    /// </summary>
    public class RingUserControl : UserControl
    {
        private readonly ProgressBar _bar = new ProgressBar { Minimum = 0, Maximum = 100, Height = 12, MinWidth = 120 };
        private readonly TextBlock _text = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center };

        public RingUserControl()
        {
            var panel = new StackPanel();
            panel.Children.Add(_bar);
            panel.Children.Add(_text);
            Content = panel;
        }

        public bool IsIndeterminate
        {
            get => _bar.IsIndeterminate;
            set
            {
                _bar.IsIndeterminate = value;
                _text.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>Progress in percent (0 to 100).</summary>
        public double Progress
        {
            get => _bar.Value;
            set
            {
                _bar.Value = value;
                _text.Text = $"{(int)value}%";
            }
        }

        public void UpdateProgress(double current, double total)
        {
            IsIndeterminate = false;
            Progress = total > 0 ? System.Math.Min(100, current * 100 / total) : 0;
        }
    }
}
