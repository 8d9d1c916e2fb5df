/*
 * Renders the Genres list as a horizontal run of genre links inside ContentStackPanel, with a
 * comma after every genre except the last. Each link runs BrowseGenreCommand with its genre string
 * as the parameter. The panel is rebuilt only from the Genres change callback, which reads
 * IsGridView, BrowseGenreCommand and a global hyperlink switch at that moment. For that reason the
 * other properties should be set before Genres. If they change later, the existing links keep the
 * old style and command.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;

namespace Helium.App.UserControls;

/// <summary>
///     Interaction logic for GenreLinkUserControlEx.xaml
/// </summary>
public partial class GenreLinkUserControlEx
{
    public static readonly DependencyProperty GenresProperty;
    public static readonly DependencyProperty BrowseGenreCommandProperty;
    public static readonly DependencyProperty IsGridViewProperty;
    public static readonly DependencyProperty IsSingleLineProperty;

    static GenreLinkUserControlEx()
    {
        // Only Genres registers a change callback, so a change to this or the two bool properties
        // does not touch the built links until Genres is assigned again.
        BrowseGenreCommandProperty = DependencyProperty.Register("BrowseGenreCommand",
            typeof(RelayCommand), typeof(GenreLinkUserControlEx),
            new FrameworkPropertyMetadata());

        GenresProperty = DependencyProperty.Register("Genres",
            typeof(List<string>), typeof(GenreLinkUserControlEx),
            new FrameworkPropertyMetadata(GenresPropertyChanged));

        IsGridViewProperty = DependencyProperty.Register("IsGridView",
            typeof(bool), typeof(GenreLinkUserControlEx),
            new FrameworkPropertyMetadata());

        IsSingleLineProperty = DependencyProperty.Register("IsSingleLine",
            typeof(bool), typeof(GenreLinkUserControlEx),
            new FrameworkPropertyMetadata());
    }

    public List<string> Genres
    {
        // Adding to or removing from the same list instance does not raise GenresPropertyChanged,
        // because the property still holds the same reference, so assign a new list to refresh the
        // links.
        get => (List<string>)GetValue(GenresProperty);
        set => SetValue(GenresProperty, value);
    }

    public RelayCommand BrowseGenreCommand
    {
        get => (RelayCommand)GetValue(BrowseGenreCommandProperty);
        set => SetValue(BrowseGenreCommandProperty, value);
    }

    public bool IsGridView
    {
        get => (bool)GetValue(IsGridViewProperty);
        set => SetValue(IsGridViewProperty, value);
    }

    public bool IsSingleLine
    {
        get => (bool)GetValue(IsSingleLineProperty);
        set => SetValue(IsSingleLineProperty, value);
    }

    private static void GenresPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var uc = (GenreLinkUserControlEx)d;
        uc.UpdateControl();
    }

    public GenreLinkUserControlEx()
    {
        InitializeComponent();
    }

    private void UpdateControl()
    {
        var panel = ContentStackPanel;

        // The style key is chosen from IsGridView as it stands when the rebuild runs.
        var linkStyleSmall = "LinkStyle";
        if (IsGridView)
        {
            linkStyleSmall = "LinkStyleTracklist";
        }

        // FindResource throws when the key is missing, while the as-casts give null if the found
        // resource is not a Style.
        var styleSmall = Application.Current.FindResource(linkStyleSmall) as Style;
        var textStyle = Application.Current.FindResource("TextStyle") as Style;

        var i = 0;

        // Clearing before the null check means each rebuild replaces the old children rather than
        // appending, and a null Genres leaves the panel empty.
        panel.Children.Clear();

        if (Genres == null)
        {
            return;
        }

        foreach (var genre in Genres)
        {
            var textBlock = new TextBlock();
            var hyperlink = new Hyperlink(new Run(genre))
            {
                Command = BrowseGenreCommand,
                CommandParameter = genre,
                Style = styleSmall
            };
            if (HeliumGlobal.Instance.DisableHyperlinksInTracklists)
            {
                hyperlink.IsEnabled = false;
            }

            textBlock.TextTrimming = TextTrimming.CharacterEllipsis;

            // While the global switch is on, the block shows the genre as plain text, so no
            // command is attached to what is displayed.
            if (!HeliumGlobal.Instance.DisableHyperlinksInTracklists)
            {
                textBlock.Inlines.Add(hyperlink);
            }
            else
            {
                textBlock.Text = genre;
            }

            panel.Children.Add(textBlock);

            // For ["Rock","Jazz","Pop"], Count - 1 is 2, so commas follow i = 0 and 1 only, which
            // gives five children: Rock , Jazz , Pop. An empty list adds nothing.
            if (i < Genres.Count - 1)
            {
                // The 4-unit right margin puts space after each comma, and a NaN width lets the
                // block size itself to its text.
                var commaTextBlock = new TextBlock
                {
                    Margin = new Thickness(0, 0, 4, 0),
                    Text = ",",
                    Style = textStyle,
                    Width = Double.NaN
                };
                panel.Children.Add(commaTextBlock);
            }

            i++;
        }
    }
}
