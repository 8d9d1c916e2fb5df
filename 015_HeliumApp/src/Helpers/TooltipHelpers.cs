/*
 * Builds WPF tooltip content for an album or an artist from a multi-line text template held in
 * HeliumGlobal. Each non-empty template line is filled in through ServiceLocator's TagToString.
 * Each line that still has text after trimming becomes a TextBlock in a StackPanel, which is
 * wrapped in a padded Grid.
 */
using Helium.Models;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Interfaces.TagToFilename;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Types;

namespace Helium.App.Helpers;

public class TooltipHelpers
{
    public static Grid BuildAlbumTooltip(HeliumAlbum? album)
    {
        // A null album gives a null tooltip, not an empty grid.
        if (album == null)
            return null;

        var extraData = new TagToStringExtraData();

        // When the flag is off, the template is filled with an empty TagToStringExtraData, so no
        // bitrate, sample rate or bits values are looked up.
        if (HeliumGlobal.Instance.UseToolTipExtraData)
        {
            var tvb = ServiceLocator.Instance.TrackViewBusiness;
            var albumBitrate = tvb.BitrateForAlbum(album.AlbumId);
            var albumSr = tvb.SamplerateForAlbum(album.AlbumId);
            var albumBits = tvb.BitsPerSecondForAlbum(album.AlbumId);

            extraData = new TagToStringExtraData
            {
                Bitrate = albumBitrate,
                BitsPerSecond = albumBits,
                SampleRate = albumSr
            };
        }

        var panel = new StackPanel();
        var txtStyle = Application.Current.FindResource("TextStyle") as Style;
        var txtDim = Application.Current.FindResource("TextStyleDim") as Style;

        // The split uses Environment.NewLine only, so a template saved with other line endings
        // stays a single line.
        var templateLines = HeliumGlobal.Instance.AlbumTooltipTemplate.Split(Environment.NewLine).ToList();

        int i = 0;

        foreach (var t in templateLines)
        {
            if (!string.IsNullOrEmpty(t))
            {
                var str = ServiceLocator.Instance.TagToString.ApplyStringTemplate(album, t, extraData).Trim();

                // i counts non-empty template lines, even those whose result trims to empty. For
                // example, with lines "A", "B" where "A" renders empty, i is 1 when "B" is added,
                // so every shown line gets the dim style.
                if (!string.IsNullOrEmpty(str))
                {
                    var text = new TextBlock { Text = str, Style = i == 0 ? txtStyle : txtDim };

                    panel.Children.Add(text);
                }
                
                i++;
            }
        }
        
        var grid = new Grid
        {
            Margin = new Thickness(8),
            Children = { panel }
        };
        
        return grid;
    }



    public static Grid BuildArtistTooltip(HeliumArtist? artist)
    {
        if (artist == null)
            return null;

        var panel = new StackPanel();
        var txtStyle = Application.Current.FindResource("TextStyle") as Style;
        var txtDim = Application.Current.FindResource("TextStyleDim") as Style;

        var sp = HeliumGlobal.Instance.ArtistTooltipTemplate.Split(Environment.NewLine).ToList();

        int i = 0;

        foreach (var t in sp)
        {
            if (!string.IsNullOrEmpty(t))
            {
                // Same layout as the album tooltip, but no extra data is passed.
                var str = ServiceLocator.Instance.TagToString.ApplyStringTemplate(artist, t).Trim();

                if (!string.IsNullOrEmpty(str))
                {
                    var text = new TextBlock { Text = str, Style = i == 0 ? txtStyle : txtDim };

                    panel.Children.Add(text);
                }
                
                i++;
            }
        }
        
        var grid = new Grid
        {
            Margin = new Thickness(8),
            Children = { panel }
        };
        
        return grid;
    }
}
