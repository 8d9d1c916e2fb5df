using System.Collections.ObjectModel;
using System.Linq;
using Helium.Abstractions.Models;
using Telerik.Windows.Controls;

namespace Helium.App.Types;

/// <summary>
/// One row of the multiple-artists editor: the joining command before the artist ("&amp;",
/// "feat."...), the artist, and whether the row is the locked main artist.
/// </summary>
public class EditMultipleArtistItem : ViewModelBase
{
    private string _command;
    private string _artist;

    public string Command
    {
        get => _command;
        set { _command = value; OnPropertyChanged(() => Command); }
    }

    public string Artist
    {
        get => _artist;
        set { _artist = value; OnPropertyChanged(() => Artist); }
    }

    public string ArtistSortOrder { get; set; }
    public string DiscogsArtistId { get; set; }
    public bool Locked { get; set; }
}

/// <summary>
/// The multiple-artists editor: the rows of a MultipleArtists value, edited in the grid and read
/// back as a MultipleArtists value.
/// </summary>
public class EditMultipleArtistsVm : ViewModelBase
{
    public ObservableCollection<EditMultipleArtistItem> Items { get; } = [];

    public RadGridView GridView { get; set; }

    public bool IsLight { get; set; }

    /// <summary>
    /// One row per artist; the first (the main artist) is locked.
    /// </summary>
    public void Populate(MultipleArtists multipleArtists)
    {
        Items.Clear();
        if (multipleArtists == null)
        {
            return;
        }

        for (var i = 0; i < multipleArtists.Count; i++)
        {
            var item = multipleArtists.GetItem(i);
            Items.Add(new EditMultipleArtistItem
            {
                Command = item.Command,
                Artist = item.Artist,
                ArtistSortOrder = item.ArtistSortOrder,
                DiscogsArtistId = item.DiscogsArtistId,
                Locked = i == 0
            });
        }
    }

    /// <summary>
    /// The rows with an artist, in grid order.
    /// </summary>
    public MultipleArtists GetResult
    {
        get
        {
            var result = new MultipleArtists();
            foreach (var item in Items.Where(x => !string.IsNullOrWhiteSpace(x.Artist)))
            {
                result.AddItem(item.Command ?? string.Empty, item.Artist, item.ArtistSortOrder ?? string.Empty, item.DiscogsArtistId);
            }

            return result;
        }
    }

    /// <summary>
    /// The artists joined by their commands, as the tag shows them.
    /// </summary>
    public string GetResultVisual => GetResult.ContentString(false);
}
