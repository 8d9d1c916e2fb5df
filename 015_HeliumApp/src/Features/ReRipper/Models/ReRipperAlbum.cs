/*
 * Holds one album as the re-ripper needs it, either read from the disc in the drive or taken from
 * a library album. CD number and CD count never read below 1, so the views can show "CD 1 of 1"
 * before any disc data is known.
 */
using System.Collections.Generic;
using Helium.App.Models.Types;
using Helium.Models;

namespace Helium.App.Features.ReRipper.Models;

public class ReRipperAlbum
{
    public int Id { get; set; }
    public string? Name { get; set; }
    public string? AlbumArtist { get; set; }
    public string? MusicBrainzDiscId { get; set; }
    public string? PicturePath { get; set; }
    private int _totalCDs;
    private int _currentCd;

    /// <summary>
    /// Any value of 0 or less, including the unset default, reads back as 1; the raw value is kept
    /// as set.
    /// </summary>
    public int CurrentCd
    {
        get
        {
            if (_currentCd <= 0)
                return 1;
            return _currentCd;
        }
        set => _currentCd = value;
    }

    public int TotalCDs
    {
        get {
            if (_totalCDs <= 0)
                return 1;
            return _totalCDs;
        }
        set => _totalCDs = value;
    }

    public List<ReRipperTrack>? Tracks { get; set; }

    /// <summary>
    /// Leaves MusicBrainzDiscId and Tracks null; the caller must fill Tracks from the album's
    /// tracks.
    /// </summary>
    public static ReRipperAlbum FromHeliumAlbum(HeliumAlbum album)
    {
        return new ReRipperAlbum
        {
            Id = album.AlbumId,
            Name = album.AlbumName,
            AlbumArtist = album.AlbumArtist,
            PicturePath = album.AlbumImage,
            TotalCDs = album.TotalCds
        };
    }
}
