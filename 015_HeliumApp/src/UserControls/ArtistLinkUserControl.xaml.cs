/*
 * Shows a list of artists either as a row of clickable artist links or as one plain text line.
 * Changing Artists or UseWrapPanel rebuilds the content through UpdateControl. That method reads
 * IsGridView, BrowseArtistCommand and the HeliumGlobal display settings only while it rebuilds.
 * Each rebuild replaces the whole panel instead of editing the existing children.
 */
using Helium.App.Helpers;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;
using Helium.App.Models.Types;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DockPanel = System.Windows.Controls.DockPanel;

namespace Helium.App.UserControls
{
    /// <summary>
    /// Interaction logic for ArtistLinkUserControl.xaml
    /// </summary>
    public partial class ArtistLinkUserControl : UserControl
    {
        #region Dependency properties

        /// <summary>
        /// These fields are assigned in the static constructor; only ArtistsProperty and
        /// UseWrapPanelProperty get a change callback there.
        /// </summary>
        public static readonly DependencyProperty UseWrapPanelProperty;
        public static readonly DependencyProperty ArtistsProperty;
        public static readonly DependencyProperty BrowseArtistCommandProperty;
        public static readonly DependencyProperty IsGridViewProperty;

        public bool UseWrapPanel
        {
            get { return (bool)GetValue(UseWrapPanelProperty); }
            set { SetValue(UseWrapPanelProperty, value); }
        }

        public List<HeliumArtistDetailItem> Artists
        {
            get { return (List<HeliumArtistDetailItem>)GetValue(ArtistsProperty); }
            set { SetValue(ArtistsProperty, value); }
        }

        public RelayCommand BrowseArtistCommand
        {
            get { return (RelayCommand)GetValue(BrowseArtistCommandProperty); }
            set { SetValue(BrowseArtistCommandProperty, value); }
        }

        public bool IsGridView
        {
            get { return (bool)GetValue(IsGridViewProperty); }
            set { SetValue(IsGridViewProperty, value); }
        }

        #endregion

        #region Constructors

        static ArtistLinkUserControl()
        {
            // No change callback is registered here or for IsGridView, so setting them later
            // leaves the built links alone until Artists or UseWrapPanel changes again.
            BrowseArtistCommandProperty = DependencyProperty.Register("BrowseArtistCommand", typeof(RelayCommand), typeof(ArtistLinkUserControl), new FrameworkPropertyMetadata());
            ArtistsProperty = DependencyProperty.Register("Artists", typeof(List<HeliumArtistDetailItem>), typeof(ArtistLinkUserControl), new FrameworkPropertyMetadata(ArtistsPropertyChanged));
            IsGridViewProperty = DependencyProperty.Register("IsGridView", typeof(bool), typeof(ArtistLinkUserControl), new FrameworkPropertyMetadata());
            UseWrapPanelProperty = DependencyProperty.Register(
                "UseWrapPanel",
                typeof(bool),
                typeof(ArtistLinkUserControl),
                new FrameworkPropertyMetadata(
                    false,
                    PanelPropertyChanged));
        }

        /// <summary>
        /// The Artists callback below does the same full rebuild, so each change to either property
        /// discards the previous panel.
        /// </summary>
        private static void PanelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ArtistLinkUserControl)d).UpdateControl();
        }

        private static void ArtistsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ArtistLinkUserControl)d).UpdateControl();
        }

        public ArtistLinkUserControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds PanelHost's content from scratch, and does nothing while PanelHost or
        /// Application.Current is unavailable.
        /// </summary>
        private void UpdateControl()
        {
            if (PanelHost == null)
            {
                return;
            }
            if (Application.Current == null)
            {
                return;
            }
            // The WrapPanel's Width is then bound to this control's ActualWidth, so it wraps at
            // the control's current width as it resizes. In DockPanel mode the children dock left
            // and form one row.
            var hostPanel = UseWrapPanel ? new WrapPanel { Width = ActualWidth } : (Panel)new DockPanel();
            if (UseWrapPanel)
            {
                var widthBinding = new System.Windows.Data.Binding(nameof(ActualWidth)) { Source = this };
                hostPanel.SetBinding(WidthProperty, widthBinding);
            }
            // The new panel is installed before the null check on Artists, so a null list leaves
            // an empty panel in place of the old links.
            PanelHost.Content = hostPanel;

            var styleNameToFind = IsGridView ? "LinkStyleTracklist" : "LinkStyle";
            // Application.FindResource throws if the key is missing, so these styles must exist in
            // application resources.
            var linkStyle = Application.Current.FindResource(styleNameToFind) as Style;
            var textStyle = Application.Current.FindResource("TextStyle") as Style;
            if (Artists == null)
            {
                return;
            }
            // In plain-text mode, each name after the first is preceded by its own Function,
            // spaced as in the linked layout; the first artist's Function is never shown.
            if (HeliumGlobal.Instance.DisableHyperlinksInTracklists)
            {
                var stringBuilder = new StringBuilder();
                var isFirstArtist = true;
                foreach (var artist in Artists)
                {
                    if (!isFirstArtist)
                    {
                        var function = artist.Function ?? "";
                        // A comma gets no leading space. For example, A, then B with Function
                        // "feat.", then C with Function ",": B adds " feat. B" and C adds ", C",
                        // giving "A feat. B, C".
                        stringBuilder.Append(function != "," ? " " : "").Append(function).Append(' ');
                    }
                    // With ShowSortOrderValues set, the sort name is displayed instead of the
                    // name.
                    stringBuilder.Append(HeliumGlobal.Instance.ShowSortOrderValues ? artist.SortName : artist.Name);
                    isFirstArtist = false;
                }
                hostPanel.Children.Add(new TextBlock
                {
                    TextTrimming = TextTrimming.CharacterEllipsis,
                    VerticalAlignment = VerticalAlignment.Center,
                    Style = textStyle,
                    Text = stringBuilder.ToString()
                });
                return;
            }

            var useParenthesisInMultipleArtists = HeliumGlobal.Instance.UseParenthesisInMultipleArtists;
            var index = 0;
            foreach (var artist in Artists)
            {
                // The opening parenthesis comes before the second artist's function text. For
                // example, A, B ("feat.") and C ("&") render as "A (feat. B & C)".
                if (index == 1 && useParenthesisInMultipleArtists)
                {
                    hostPanel.Children.Add(
                        new TextBlock
                        {
                            Text = " ("
                        });
                }

                if (index > 0)
                {
                    var function = artist.Function ?? "";
                    hostPanel.Children.Add(new TextBlock
                    {
                        Margin = new Thickness(function != "," && (!useParenthesisInMultipleArtists || index != 1) ? 4.0 : 0.0, 0, 4.0, 0),
                        Text = function,
                        TextTrimming = TextTrimming.CharacterEllipsis,
                        Style = textStyle,
                        FontSize = StyleHelper.DefaultFontSize,
                        VerticalAlignment = VerticalAlignment.Center,
                        TextAlignment = TextAlignment.Center
                    });
                }

                // The command always receives artist.Name, even when the sort name is what the
                // link displays.
                var hyperlink = new Hyperlink(new Run(HeliumGlobal.Instance.ShowSortOrderValues ? artist.SortName : artist.Name))
                {
                    Command = BrowseArtistCommand,
                    CommandParameter = artist.Name,
                    Style = linkStyle,
                };
                hostPanel.Children.Add(new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis, VerticalAlignment = VerticalAlignment.Center, Inlines = { hyperlink }, });
                index++;
            }
            // index above 1 means at least two artists were added, which is the same condition
            // under which "(" was emitted.
            if (useParenthesisInMultipleArtists && index > 1)
            {
                hostPanel.Children.Add(
                    new TextBlock
                    {
                        Text = ")"
                    });
            }
        }

        #endregion
    }
}
