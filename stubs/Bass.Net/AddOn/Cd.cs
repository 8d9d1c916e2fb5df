// Stand-in for Bass.Net's Un4seen.Bass.AddOn.Cd (the BASSCD add-on). The stand-in sees no CD drive:
// the drive count is 0, drive queries fail and no CD stream is made.
using System.Collections.Generic;

namespace Un4seen.Bass.AddOn.Cd
{
    public enum BASSCDId
    {
        BASS_CDID_CDDB_READ = 1,
        BASS_CDID_MUSICBRAINZ = 2
    }

    public enum BASSCDTOCMode
    {
        BASS_CD_TOC_NORMAL = 0,
        BASS_CD_TOC_LBA = 1,
        BASS_CD_TOC_TIME = 2
    }

    /// <summary>
    /// Holds only maxspeed, whereas Bass.Net's BASS_CD_INFO also carries the drive's vendor,
    /// product, current speed and capability fields.
    /// </summary>
    public sealed class BASS_CD_INFO
    {
        public int maxspeed;
    }

    public sealed class BASS_CD_TOC_TRACK
    {
        public byte track;
        public byte adrcon;
        public int lba;
    }

    public sealed class BASS_CD_TOC
    {
        public List<BASS_CD_TOC_TRACK> tracks = new List<BASS_CD_TOC_TRACK>();
    }

    public static class BassCd
    {
        public static int BASS_CD_GetDriveCount()
        {
            StandIn.Ok();
            return 0;
        }

        public static BASS_CD_INFO BASS_CD_GetInfo(int drive)
        {
            StandIn.False();
            return null;
        }

        public static bool BASS_CD_IsReady(int drive) => StandIn.False();

        public static bool BASS_CD_DoorIsOpen(int drive) => StandIn.False();

        public static int BASS_CD_GetSpeed(int drive)
        {
            StandIn.False();
            return -1;
        }

        public static bool BASS_CD_SetSpeed(int drive, int speed) => StandIn.False();

        public static int BASS_CD_GetTracks(int drive)
        {
            StandIn.False();
            return -1;
        }

        public static int BASS_CD_GetTrackLength(int drive, int track)
        {
            StandIn.False();
            return -1;
        }

        public static string BASS_CD_GetID(int drive, BASSCDId id)
        {
            StandIn.False();
            return null;
        }

        public static BASS_CD_TOC BASS_CD_GetTOC(int drive, BASSCDTOCMode mode)
        {
            StandIn.False();
            return null;
        }

        public static bool BASS_CD_GetTOC(int drive, BASSCDTOCMode mode, BASS_CD_TOC toc) => StandIn.False();

        public static int BASS_CD_StreamCreate(int drive, int track, BASSFlag flags) => StandIn.NoHandle();

        public static bool BASS_CD_StreamSetTrack(int handle, int track) => StandIn.False();
    }
}
