/*
 * Rebuilds the Xing header of an MP3 file from the frame count and data size that MPEGChecker
 * measures. The new header is written through XingTagWriter in place of the old one at the start
 * of the audio data. The two methods differ only in how the old header length is found: by reading
 * the first frame, or from the Xing end the checker recorded.
 */
using System;
using System.IO;

namespace Helium.App.Classes {
    public class VbrFix {
        public static void FixVbrTag(String filename) {
            // Get information about file
            MPEGChecker xCheck = new MPEGChecker();
            MpegInfoClass xInfo = xCheck.CheckFile(filename);

            long numSyncs = xInfo.NumberOfSyncs;
            long numDataSize = xInfo.MpegDataSize;
            long startpos = xInfo.AudioStartPosition;
            int oldXingPos = xInfo.XingExpectedOffset;
            // Stays 0 when the first frame carries no Xing header, so a zero old length is passed
            // on below.
            int oldLength = 0;

            // Get old Xing-Tag data
            using (FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read)) {
                fileStream.Position = startpos;

                MpegFrame xFrame = new MpegFrame();
                xFrame.ReadFromStream(fileStream);
                xFrame.ReadXing(fileStream);

                if (xFrame.IsXing) {
                    oldLength = (int)(fileStream.Position - startpos);
                }
            }

            // Save new Xing-Stream (memory)
            MemoryStream newXingStm = new MemoryStream();

            try {
                // Counts and offsets are narrowed to int here, so values above int.MaxValue do not
                // fit.
                XingTagWriter.SaveXingTag(newXingStm, oldXingPos, (int)numSyncs, (int)numDataSize, -1);
                XingTagWriter.SaveXingStreamToFile(newXingStm, filename, oldLength, (int)startpos);
            } finally {
                if (newXingStm != null)
                    newXingStm.Dispose();
            }
        }

        /// <summary>
        /// Fix Xing header (e.g. for variable bitrates when it has been damaged by a tag change)
        /// </summary>
        /// <param name="filename">file path</param>
        public static void FixBrokenXingHeader(String filename) {
            // Get information about file
            MPEGChecker xCheck = new MPEGChecker();
            MpegInfoClass xInfo = xCheck.CheckFile(filename);

            int xingPos = xInfo.XingExpectedOffset;
            long numSyncs = xInfo.NumberOfSyncs;
            long numDataSize = xInfo.MpegDataSize;
            long startpos = xInfo.AudioStartPosition;
            // Old header length in bytes, measured from the audio start to where the checker found
            // the Xing header ending.
            long oldXingLength = xInfo.XingEnd - xInfo.AudioStartPosition;

            using (MemoryStream memStm = new MemoryStream()) {
                // Save new Xing-Header
                XingTagWriter.SaveXingTag(memStm, xingPos, (int)numSyncs, (int)numDataSize, -1);

                // Save new Xing-Header to file:
                XingTagWriter.SaveXingStreamToFile(memStm, filename, (int)oldXingLength, (int)startpos);
            }
        }
    }
}
