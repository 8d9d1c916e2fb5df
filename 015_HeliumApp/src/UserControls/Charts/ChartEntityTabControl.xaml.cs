/*
 * Keeps a three-way album, artist or track choice in step between radio buttons and EntityType.
 * Code sets it through SetEntityType, which checks the matching button without reporting back. A
 * user click goes through the shared Checked handler, which maps the button to a type and raises
 * EntityChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Models.Types;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls.Charts;

public partial class ChartEntityTabControl : UserControl
{
    private bool _blockUpdates;

    public ChartEntityTabControl()
    {
        InitializeComponent();
    }

    public Action<ChartEntityType>? EntityChanged { get; set; }

    public ChartEntityType EntityType { get; private set; }

    public void SetEntityType(ChartEntityType entityType)
    {
        // Checking buttons in code fires GenericButton_OnChecked, and this flag makes it return
        // early; the finally clears it even if a setter throws.
        _blockUpdates = true;
        try
        {
            EntityType = entityType;

            AlbumsButton.IsChecked = entityType == ChartEntityType.Albums;
            ArtistsButton.IsChecked = entityType == ChartEntityType.Artists;
            TracksButton.IsChecked = entityType == ChartEntityType.Tracks;
        }
        finally
        {
            _blockUpdates = false;
        }
    }

    private void GenericButton_OnChecked(object sender, RoutedEventArgs e)
    {
        if (_blockUpdates)
        {
            return;
        }

        if (sender is not RadRadioButton rb)
        {
            return;
        }

        // Any button name not listed falls back to Albums.
        EntityType = rb.Name switch
        {
            nameof(AlbumsButton) => ChartEntityType.Albums,
            nameof(ArtistsButton) => ChartEntityType.Artists,
            nameof(TracksButton) => ChartEntityType.Tracks,
            _ => ChartEntityType.Albums
        };

        EntityChanged?.Invoke(EntityType);
    }
}
