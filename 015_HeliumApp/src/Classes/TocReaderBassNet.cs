/*
 * Reads the CD's table of contents in LBA form. It returns the start sector of each audio track
 * and the lead-out sector, which are the inputs for the disc id calculation.
 */
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Cd;

namespace Helium.App.Classes;

public static class TocReaderBassNet
{
    public static (int[] offsets, int leadOut) ReadOffsetsAndLeadOut(int drive)
    {
        var toc = BassCd.BASS_CD_GetTOC(drive, BASSCDTOCMode.BASS_CD_TOC_LBA);
        if (toc == null) throw new InvalidOperationException("GetTOC failed: " + Bass.BASS_ErrorGetCode());

        var offs = new List<int>();
        int leadOut = -1;

        foreach (var tr in toc.tracks)
        {
            // Data tracks are left out, so the returned offsets, and the track count derived from
            // them, cover audio tracks only.
            if (tr.track == 0xAA)       // BASS_CD_TOC_LEADOUT
                leadOut = tr.lba;
            else if ((tr.adrcon & 0x04) == 0) // type != DATA
                offs.Add(tr.lba);
        }

        // A TOC without a lead-out entry throws, since the disc length cannot be derived without
        // it.
        if (leadOut < 0) throw new InvalidOperationException("Lead-out not found in TOC.");
        return (offs.ToArray(), leadOut);
    }
}
