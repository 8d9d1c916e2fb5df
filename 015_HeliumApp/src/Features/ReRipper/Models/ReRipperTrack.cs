/*
 * Holds one track's number, CD number and, for library tracks, its database id and file path. The
 * two factory methods build entries for either side of a re-rip.
 */
using Helium.App.Models.Types;
using BrateRix.Abstractions.Entities;

namespace Helium.App.Features.ReRipper.Models;

public class ReRipperTrack
{
    public int Id { get; set; }
    public int CurrentTrack { get; set; }
    public int CurrentCd { get; set; }
    public string? FullFilename { get; set; }

    public static ReRipperTrack FromHeliumTrack(HeliumTrack track)
    {
        return new ReRipperTrack
        {
            Id = track.DetailId,
            CurrentTrack = track.CurrentTrack,
            CurrentCd = track.CurrentCd,
            FullFilename = track.FullFilename
        };
    }

    /// <summary>
    /// Disc-side tracks carry no Id or file name, only numbering; Id stays 0 and FullFilename null.
    /// </summary>
    public static ReRipperTrack FromPluginTrack(PluginTrackInformation track)
    {
        return new ReRipperTrack
        {
            CurrentTrack = track.CurrentTrack,
            CurrentCd = track.CurrentCd
        };
    }
}
