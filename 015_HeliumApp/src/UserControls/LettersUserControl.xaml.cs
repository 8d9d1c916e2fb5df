/*
 * Builds a sorted list of distinct uppercase first letters from artist or album names and gives it
 * to the letters list box. A clicked letter button passes its Tag string to LetterSelectedAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Models.Types;
using Telerik.Windows.Controls;
using Helium.Models;

namespace Helium.App.UserControls;

public partial class LettersUserControl : UserControl
{
    public Action<string>? LetterSelectedAction { get; set; }

    public LettersUserControl()
    {
        InitializeComponent();
    }

    public void PopulateFromArtists(List<HeliumArtist> artists)
    {
        // Names of one character are dropped by the Length > 1 filter, so "X" adds no letter;
        // Remove(1) keeps the first character, e.g. "abba" becomes "A".
        var artistInitials = artists
            .Where(x => !string.IsNullOrEmpty(x.ArtistName))
            .Select(x => x.ArtistName)
            .Where(x => x.Length > 1)
            .Select(x => x.Remove(1).ToUpperInvariant())
            .Distinct();

        List<string> validInitials = new();

        foreach (var initial in artistInitials)
        {
            // Skips initials that are whitespace, such as from a name starting with a space.
            if (initial.Trim() == string.Empty)
                continue;

            validInitials.Add(initial);
        }

        // The list box gets a deferred OrderBy sequence that uses the default culture-sensitive
        // string comparison.
        LettersListbox.ItemsSource = validInitials.OrderBy(x => x);
    }

    public void PopulateFromAlbums(List<HeliumAlbum> albums)
    {
        var artistInitials = albums
            .Where(x => !string.IsNullOrEmpty(x.AlbumName))
            .Select(x => x.AlbumName)
            .Where(x => x.Length > 1)
            .Select(x => x.Remove(1).ToUpperInvariant())
            .Distinct();

        List<string> validInitials = new();

        foreach (var initial in artistInitials)
        {
            if (initial.Trim() == string.Empty)
                continue;

            validInitials.Add(initial);
        }

        LettersListbox.ItemsSource = validInitials.OrderBy(x => x);
    }

    public void Clear()
    {
        LettersListbox.ItemsSource = null;
    }

    private void LetterButtonClick(object sender, RoutedEventArgs e)
    {
        if (sender is not RadRadioButton button)
            return;

        // A Tag that is not a string becomes null and is still passed on.
        var letter = button.Tag as string;
        LetterSelectedAction?.Invoke(letter);
    }
}
