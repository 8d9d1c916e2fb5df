/*
 * Renders a list of genre names as clickable links separated by commas. They go either in a
 * single-line stack panel or in a wrapping panel. Assigning Genres is the only thing that rebuilds
 * the children, and IsSingleLine and IsGridView are read at that moment, so they must be set
 * before Genres to take effect. Each link runs BrowseGenreCommand with its own genre string as the
 * parameter.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;

namespace Helium.App.UserControls
{
    public partial class GenreLinkUserControl : UserControl
    {
        /// <summary>
        /// Only this property has a change callback, so assigning a new list rebuilds the panel.
        /// Adding to or removing from the same list instance does not, because the property value
        /// itself is unchanged.
        /// </summary>
        public static readonly DependencyProperty GenresProperty =
            DependencyProperty.Register("Genres", typeof(List<string>), typeof(GenreLinkUserControl),
                new FrameworkPropertyMetadata(GenresPropertyChanged));

        public static readonly DependencyProperty BrowseGenreCommandProperty =
            DependencyProperty.Register("BrowseGenreCommand", typeof(RelayCommand), typeof(GenreLinkUserControl),
                new FrameworkPropertyMetadata());

        public static readonly DependencyProperty IsGridViewProperty =
            DependencyProperty.Register("IsGridView", typeof(bool), typeof(GenreLinkUserControl),
                new FrameworkPropertyMetadata());

        public static readonly DependencyProperty IsSingleLineProperty =
            DependencyProperty.Register("IsSingleLine", typeof(bool), typeof(GenreLinkUserControl),
                new FrameworkPropertyMetadata());

        public List<string> Genres
        {
            get { return (List<string>)GetValue(GenresProperty); }
            set { SetValue(GenresProperty, value); }
        }

        public RelayCommand BrowseGenreCommand
        {
            get { return (RelayCommand)GetValue(BrowseGenreCommandProperty); }
            set { SetValue(BrowseGenreCommandProperty, value); }
        }

        public bool IsGridView
        {
            get { return (bool)GetValue(IsGridViewProperty); }
            set { SetValue(IsGridViewProperty, value); }
        }

        public bool IsSingleLine
        {
            get { return (bool)GetValue(IsSingleLineProperty); }
            set { SetValue(IsSingleLineProperty, value); }
        }

        private static void GenresPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GenreLinkUserControl ctrl = (GenreLinkUserControl)d;
            ctrl.UpdateControl();
        }

        public GenreLinkUserControl()
        {
            InitializeComponent();
        }

        private void UpdateControl()
        {
            // The two panels swap visibility so only the chosen one shows. Only the chosen panel
            // is cleared below, so the hidden one may keep children from an earlier layout.
            Panel panel = IsSingleLine ? (Panel)ContentStackPanel : (Panel)ContentWrapPanel;
            ContentStackPanel.Visibility = IsSingleLine ? Visibility.Visible : Visibility.Collapsed;
            ContentWrapPanel.Visibility = IsSingleLine ? Visibility.Collapsed : Visibility.Visible;

            string linkStyleKey = "LinkStyle";
            if (IsGridView)
                linkStyleKey = "LinkStyleTracklist";

            // FindResource throws when the key is absent from application resources. The as-cast
            // gives a null style if the resource is not a Style.
            Style linkStyle = Application.Current.FindResource(linkStyleKey) as Style;
            Style textStyle = Application.Current.FindResource("TextStyle") as Style;
            int count = 0;
            // Clearing comes before the null check so that a null Genres empties the panel instead
            // of leaving the previous links.
            panel.Children.Clear();
            if (Genres == null)
                return;
            foreach (string genre in Genres)
            {
                TextBlock block = new TextBlock();
                Hyperlink link = new Hyperlink(new Run(genre))
                {
                    Command = BrowseGenreCommand,
                    CommandParameter = genre,
                    Style = linkStyle
                };

                if (HeliumGlobal.Instance.DisableHyperlinksInTracklists)
                    link.IsEnabled = false;

                block.TextTrimming = TextTrimming.CharacterEllipsis;

                // When hyperlinks are disabled globally, the block shows the genre as plain text
                // and the link built above is not added.
                if (!HeliumGlobal.Instance.DisableHyperlinksInTracklists)
                    block.Inlines.Add(link);
                else
                    block.Text = genre;

                // NaN is WPF's automatic width, so the block sizes to its text.
                block.Width = double.NaN;
                panel.Children.Add(block);

                // A comma follows every genre except the last. For [Rock, Jazz, Pop], count runs
                // 0, 1, 2 against Count - 1 = 2, producing Rock , Jazz , Pop as five children. The
                // right margin of 4 provides the space after each comma.
                if (count < Genres.Count - 1)
                {
                    TextBlock commaBlock = new TextBlock
                    {
                        Margin = new Thickness(0, 0, 4, 0),
                        Text = ",",
                        Style = textStyle,
                        Width = double.NaN
                    };
                    panel.Children.Add(commaBlock);
                }

                count++;
            }
        }
    }
}
