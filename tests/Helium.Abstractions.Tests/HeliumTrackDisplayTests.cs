using Helium.App.Models.Types;
using Xunit;

namespace Helium.Abstractions.Tests;

/// <summary>The texts the track list and the album details rows show for a track.</summary>
public class HeliumTrackDisplayTests
{
    [Fact]
    public void Length_disc_and_track_texts_follow_the_fields()
    {
        var track = new HeliumTrack { Songlength = 185, CurrentCd = 1, TotalCds = 2, CurrentTrack = 3, TotalTracks = 0 };
        Assert.Equal("3:05", track.SongLengthString);
        Assert.Equal("1/2", track.FullCdString);
        Assert.Equal("3", track.AggregatedTrackString);

        // From an hour on the hours are shown; without a disc the disc text is empty.
        track.Songlength = 3725;
        track.CurrentCd = 0;
        Assert.Equal("1:02:05", track.SongLengthString);
        Assert.Equal(string.Empty, track.FullCdString);
        Assert.Equal("CD 1", track.CurrentCdString);

        // The popularity column writes the track's obscure value.
        track.Popularity = 3;
        Assert.Equal(3, track.Obscure);
    }
}
