/*
 * Checks NavigationStack and ScanLock. NavigationStack keeps a history of NavigationArguments, and
 * on GoBack it asks its INavigationHelper whether the item a page points to still exists. The
 * Library helper here reports every artist, track and label as present but only the albums in its
 * set, so album pages are the ones skipped. ScanLock is checked as a start/stop flag that admits
 * one scan at a time.
 */
using System.Collections.Generic;
using Helium.Abstractions.Classes;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;

namespace Helium.Abstractions.Tests;

/// <summary>
/// Back/forward history of the views, and the lock that keeps two library scans from running at once.
/// </summary>
public class NavigationTests
{
    private sealed class Library : INavigationHelper
    {
        public HashSet<int> Albums { get; } = new HashSet<int>();
        public bool ArtistExists(int artistId) => true;
        public bool AlbumExists(int albumId) => Albums.Contains(albumId);
        public bool TrackExists(int trackId) => true;
        public bool LabelExists(int labelId) => true;
    }

    /// <summary>
    /// Data carries the item id. List pages use the default 0.
    /// </summary>
    private static NavigationArguments Page(NavPageType type, int id = 0) => new NavigationArguments { NavigationPageType = type, Data = id };

    [Fact]
    public void Back_skips_pages_of_deleted_items_and_new_page_drops_forward_history()
    {
        var library = new Library();
        library.Albums.Add(1);
        var stack = new NavigationStack(library);
        stack.Add(Page(NavPageType.Artists));
        stack.Add(Page(NavPageType.AlbumDetails, 1));
        // Album 2 is not in Albums, so AlbumExists returns false for it.
        stack.Add(Page(NavPageType.AlbumDetails, 2)); // album 2 is deleted
        stack.Add(Page(NavPageType.Labels));

        // Going back from Labels passes over album 2's page and lands on album 1. A second GoBack
        // then reaches the first page, leaving nothing further back.
        Assert.Equal(1, stack.GoBack().Data);
        Assert.Equal(NavPageType.Artists, stack.GoBack().NavigationPageType);
        Assert.False(stack.CanGoBack);
        Assert.True(stack.CanGoForward);

        // Adding a page after going back drops every page that was ahead.
        stack.Add(Page(NavPageType.Tracks));
        Assert.False(stack.CanGoForward);
    }

    [Fact]
    public void Back_falls_to_the_albums_page_when_no_earlier_page_exists()
    {
        var stack = new NavigationStack(new Library());
        stack.Add(Page(NavPageType.AlbumDetails, 7));
        stack.Add(Page(NavPageType.Labels));

        // Album 7 does not exist and no page lies before it, so GoBack returns an Albums page
        // instead.
        Assert.Equal(NavPageType.Albums, stack.GoBack().NavigationPageType);
    }

    [Fact]
    public void Only_one_scan_starts_until_it_stops()
    {
        var scanLock = new ScanLock();

        Assert.True(scanLock.TryStart());
        // A second TryStart fails while the first scan holds the lock, and only Stop releases it.
        Assert.False(scanLock.TryStart());
        Assert.True(scanLock.IsScanning);
        scanLock.Stop();
        Assert.True(scanLock.TryStart());
    }
}
