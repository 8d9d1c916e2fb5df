/*
 * Rebuilds a row of artist names inside ContentStackPanel each time the Artists property receives
 * a new value. A global setting picks the layout. It is either one plain text block, or per-artist
 * hyperlinks with optional flag images, separators and optional parentheses. Each hyperlink runs
 * BrowseArtistCommand with the artist's Name. Both layouts show SortName instead of Name when the
 * global sort-order option is on. IsGridView and BrowseArtistCommand are only read during a
 * rebuild, so changing them alone does not redraw the row.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;
using Helium.App.Models.Types;

namespace Helium.App.UserControls.General
{
    public partial class ArtistLinkFlagUserControl : UserControl
    {
        public static readonly DependencyProperty ArtistsProperty;
        public static readonly DependencyProperty BrowseArtistCommandProperty;
        public static readonly DependencyProperty IsGridViewProperty;

        public ArtistLinkFlagUserControl()
        {
            InitializeComponent();
        }

        static ArtistLinkFlagUserControl()
        {
            ArtistLinkFlagUserControl.BrowseArtistCommandProperty = DependencyProperty.Register("BrowseArtistCommand", typeof(RelayCommand), typeof(ArtistLinkFlagUserControl), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
            // Artists is the only property registered with a change callback, so only a new value
            // for it triggers UpdateControl. Adding items to the same list instance does not
            // trigger a rebuild.
            ArtistLinkFlagUserControl.ArtistsProperty = DependencyProperty.Register("Artists", typeof(List<HeliumArtistDetailItem>), typeof(ArtistLinkFlagUserControl), new FrameworkPropertyMetadata(new PropertyChangedCallback(ArtistLinkFlagUserControl.ArtistsPropertyChanged)));
            ArtistLinkFlagUserControl.IsGridViewProperty = DependencyProperty.Register("IsGridView", typeof(bool), typeof(ArtistLinkFlagUserControl), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        }

        private static void ArtistsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ArtistLinkFlagUserControl)d).UpdateControl();
        }
        public List<HeliumArtistDetailItem> Artists
        {
            get
            {
                return (List<HeliumArtistDetailItem>)GetValue(ArtistsProperty);
            }
            set 
            {  
                SetValue(ArtistsProperty, value); 
            }
        }
        public RelayCommand BrowseArtistCommand 
        {
            get
            {
                return (RelayCommand)GetValue(BrowseArtistCommandProperty);
            }
            set
            {
                SetValue(BrowseArtistCommandProperty, value);
            }
        }
        public bool IsGridView
        {
            get
            {
                return (bool)GetValue(IsGridViewProperty);
            }
            set
            {
                SetValue(IsGridViewProperty, value);
            }
        }
        
        private void UpdateControl()
        {
            // The panel is cleared before every rebuild so that repeated changes do not stack up
            // children, and a null list leaves the panel empty.
            ContentStackPanel.Children.Clear();
            if(Artists == null) { return; }

            if (HeliumGlobal.Instance.DisableHyperlinksInTracklists)
            {
                BuildControlWithoutHyperLinks();
            }
            else 
            {
                BuildControlWithHyperLinks();
            }
        }
        private void BuildControlWithoutHyperLinks()
        {
            var style = Application.Current.FindResource("TextStyle") as Style;
            var artistsNames = new System.Text.StringBuilder();
            // Each name after the first is preceded by its own Function, spaced as in the linked
            // layout; the first artist's Function is never shown.
            var isFirstArtist = true;
            foreach (var artist in Artists)
            {
                if (!isFirstArtist)
                {
                    // For example, with A, then B with Function ",", then C with Function "&",
                    // this builds "A, B & C". A comma gets no leading space, while every other
                    // Function gets spaces on both sides.
                    artistsNames.Append(artist.Function != "," ? " " : "").Append(artist.Function).Append(' ');
                }
                artistsNames.Append(HeliumGlobal.Instance.ShowSortOrderValues ? artist.SortName : artist.Name);
                isFirstArtist = false;
            }
            var text = new TextBlock
            {
                TextTrimming = TextTrimming.CharacterEllipsis,
                VerticalAlignment = VerticalAlignment.Center,
                Style = style,
                Text = artistsNames.ToString()
            };
            ContentStackPanel.Children.Add(text);
        }
        private void BuildControlWithHyperLinks()
        {
                var styleName = "LinkStyle";
                // Grid views use their own link style, while plain text and separators always use
                // TextStyle.
                if (IsGridView)
                {
                    styleName = "LinkStyleTracklist";
                }
                var style = Application.Current.FindResource(styleName) as Style;
                styleName = "TextStyle";
                var textStyle = Application.Current.FindResource(styleName) as Style;

                int count = 0;
                var useParens = HeliumGlobal.Instance.UseParenthesisInMultipleArtists;
                
                foreach (var artist in Artists)
                {
                    // A " (" opener is added only before the second artist's separator, so
                    // everything after the first artist ends up inside the parentheses.
                    if(count == 1 & useParens)  
                    {
                        var bracket = new TextBlock()
                        {
                            Text = $" ("
                        };
                        ContentStackPanel.Children.Add(bracket);
                    }
                    if (count > 0)
                    {
                        var separator = new TextBlock();
                        var margin = 0;
                        // The separator's left margin is 4 unless the Function is a comma, or
                        // unless it directly follows the opening parenthesis. Its right margin is
                        // always 4.
                        if (artist.Function != ",")
                        {
                            margin = 4;
                        }
                        if (useParens && count == 1)
                        {
                            margin = 0;//we've added the parens so no margin on the next artist
                        }
                        // Trace with parentheses on and artists A, B ("feat."), C ("&"): the
                        // children are A, " (", "feat." (left 0), B, "&" (left 4), C, ")". This
                        // reads as "A (feat. B & C)".
                        separator.Margin = new Thickness(margin, 0, 4, 0);
                        separator.Text = artist.Function;
                        separator.TextTrimming = TextTrimming.CharacterEllipsis;
                        separator.Style = textStyle;
                        separator.FontSize = StyleHelper.DefaultFontSize;
                        separator.VerticalAlignment = VerticalAlignment.Center;
                        separator.TextAlignment = TextAlignment.Center;
                        ContentStackPanel.Children.Add(separator);
                    }
                    // A null or empty path means no flag is shown for this artist, and no gap is
                    // left for one.
                    var path = FlagManager.LookupFlagByArtist(artist.ArtistId, string.Empty);
                    if (!string.IsNullOrEmpty(path))
                    {
                        var flag = new Image
                        {
                            Width = 16,
                            Height = 16,
                            Source = FromFile(path),
                            Margin = new Thickness(0, 0, 4, 0),
                            Stretch = Stretch.Uniform
                        };
                        ContentStackPanel.Children.Add(flag);
                    }

                    var block = new TextBlock();
                    // The link text may show SortName, but the command parameter is always Name.
                    var run = new Hyperlink(new Run(HeliumGlobal.Instance.ShowSortOrderValues ? artist.SortName : artist.Name))
                    {
                        Command = BrowseArtistCommand,
                        CommandParameter = artist.Name,
                        Style = style
                    };
                    block.TextTrimming = TextTrimming.CharacterEllipsis;
                    block.VerticalAlignment = VerticalAlignment.Center;
                    block.Inlines.Add(run);
                    ContentStackPanel.Children.Add(block);
                    count++;
                }
                // The closing parenthesis is added only when at least two artists were processed,
                // which is exactly when the opener was added.
                if(useParens && count > 1)   
                {
                    var bracket = new TextBlock()
                    {
                        Text = $")"
                    };
                    ContentStackPanel.Children.Add(bracket);
                }

        }
        /// <summary>
        /// OnLoad caching reads the whole image during EndInit, so the file is not held open
        /// afterward. Freeze makes the bitmap immutable so it can be shared. A relative path makes
        /// the Uri constructor throw UriFormatException.
        /// </summary>
        private BitmapImage FromFile(string filename)
        {
            var bmp = new BitmapImage();
            bmp.BeginInit();
            bmp.UriSource = new System.Uri(filename, System.UriKind.Absolute);
            bmp.CacheOption = BitmapCacheOption.OnLoad;
            bmp.EndInit();
            bmp.Freeze();
            return bmp;
        }

    }
}
