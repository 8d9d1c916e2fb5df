namespace Helium.App.Classes.FileAnalysis;

using System;
using System.IO;

/// <summary>
/// checks the last ogg page of an .ogg / .opus / .oga file without decoding it.
/// </summary>
public static class OggTailChecker
{
    #region -- field --

    private const int PageHeaderSize = 27;
    private const int MaxPageSize = 65307;
    private const byte EndOfStreamFlag = 0x04;

    #endregion

    #region -- methods --

    /// <summary>
    /// reads the file tail and works out the state of the last ogg page.
    /// </summary>
    public static OggTailState Check(Stream stream)
    {
        long fileLength = stream.Length;
        // Reads at most one maximal page plus 4 bytes, so a page that starts just before the
        // largest possible page still has its capture pattern inside the buffer.
        int tailLength = (int)Math.Min(fileLength, MaxPageSize + 4);
        byte[] tail = new byte[tailLength];
        stream.Position = fileLength - tailLength;
        stream.ReadExactly(tail, 0, tailLength);

        // Scans backwards so the first valid header found is the last page; earlier "OggS" bytes
        // inside page data are never reached.
        for (int i = tailLength - 4; i >= 0; i--)
        {
            if (tail[i] != (byte)'O' || tail[i + 1] != (byte)'g' || tail[i + 2] != (byte)'g' || tail[i + 3] != (byte)'S')
            {
                continue;
            }

            if (i + PageHeaderSize > tailLength)
            {
                return OggTailState.IncompleteLastPage; // header probably cut off
            }

            // structure revision must be 0, the header type flag only uses the low 3 bits.
            if (tail[i + 4] != 0 || (tail[i + 5] & 0xF8) != 0)
            {
                continue; // not an ogg page header
            }

            byte segmentCount = tail[i + 26];
            // 27 header bytes plus one lacing byte per segment; segment count 0 to 255.
            if (i + PageHeaderSize + segmentCount > tailLength)
            {
                return OggTailState.IncompleteLastPage; // segment table cut off
            }

            // Page size is header plus lacing table plus the sum of lacing values, e.g. 27 + 2 +
            // 255 + 10 = 294 bytes.
            long pageSize = PageHeaderSize + segmentCount;
            for (int s = 0; s < segmentCount; s++)
            {
                pageSize += tail[i + PageHeaderSize + s];
            }

            if (i + pageSize > tailLength)
            {
                return OggTailState.IncompleteLastPage; // page data cut off
            }

            if (i + pageSize < tailLength)
            {
                return OggTailState.TrailingData; // junk after the last page
            }

            bool endOfStream = (tail[i + 5] & EndOfStreamFlag) != 0;
            return endOfStream ? OggTailState.Ok : OggTailState.MissingEndOfStream;
        }

        // Also returned for files shorter than 4 bytes, where the loop never runs.
        return OggTailState.NoPageFound;
    }

    #endregion
}
