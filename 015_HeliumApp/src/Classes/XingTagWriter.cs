using System;
using System.IO;
using Helium.Core.Utils;

namespace Helium.App.Classes
{
    /// <summary>
    /// Writes Xing VBR headers to MP3 files.
    /// </summary>
    public class XingTagWriter
    {
        public static readonly byte[] DefaultToc = new byte[]
        {
            0, 3, 6, 8, 11, 14, 17, 19, 22, 25, 28, 30, 33, 36, 39, 42,
            44, 47, 49, 52, 54, 57, 59, 62, 64, 67, 70, 73, 75, 78, 80,
            83, 85, 87, 90, 92, 95, 97, 99, 102, 104, 106, 109, 111, 114, 116,
            119, 121, 124, 127, 129, 132, 134, 137, 139, 142, 144, 147, 149, 152,
            154, 157, 159, 161, 164, 166, 169, 171, 174, 176, 179, 181, 184, 186,
            189, 192, 194, 197, 200, 202, 205, 207, 210, 212, 215, 217, 220, 222,
            225, 227, 229, 232, 234, 237, 239, 242, 245, 248, 250, 253
        };

        private static void GenerateToc(Stream ms)
        {
            for (int i = 0; i < 100; i++)
            {
                ms.WriteByte(DefaultToc[i]);
            }
        }

        private static void WriteBlankBytes(Stream ms, int count)
        {
            for (int i = 0; i < count; i++)
            {
                ms.WriteByte(0x00);
            }
        }

        /// <summary>
        /// Writes the value big-endian, most significant byte first. For example, 0x00012345
        /// becomes 00 01 23 45.
        /// </summary>
        private static void WriteI4(Stream ms, int value)
        {
            int d = value;
            byte abyte = (byte)((d / 0x1000000) >> 0);
            ms.WriteByte(abyte);
            d = d % 0x1000000;
            abyte = (byte)((d / 0x10000) >> 0);
            ms.WriteByte(abyte);
            d = d % 0x10000;
            abyte = (byte)((d / 0x100) >> 0);
            ms.WriteByte(abyte);
            d = d % 0x100;
            abyte = (byte)((d / 0x1) >> 0);
            ms.WriteByte(abyte);
        }

        public static void SaveXingTag(Stream ms, int xingOffset, int totalSyncs, int audioDataSize, int scale = -1)
        {
            // http://www.codeproject.com/Articles/8295/MPEG-Audio-Frame-Header
            // http://www.codeproject.com/Articles/501254/Simple-Way-to-Add-VBR-Headers-to-MP3-Files

            // Create the frame header
            // Offset Length Type   Example    Description
            // 0x00   3      char   xFFxFBx30 Frame sync (all bits set) and stream information
            // 0x04   4      byte   x00       a 4-byte sequence of 0x00
            ms.WriteByte(0xFF);// Byte 1: "Frame sync" bits - all 8 bits are set to 1
            ms.WriteByte(0xFB);// Byte 2: "Frame sync" bits and MPEG-1 Layer III
            ms.WriteByte(0x30);// Byte 3: bitrate and sample rate
            ms.WriteByte(0x4C);// Byte 4: channel mode and flags

            // Counts the header bytes written so far, which the byte total below depends on.
            int bytesWrote = 4;

            // Write padding of specified offset
            WriteBlankBytes(ms, xingOffset);
            bytesWrote += xingOffset;

            // Now write the XING tag inside the frame header
            ms.WriteByte(Convert.ToByte('X'));
            ms.WriteByte(Convert.ToByte('i'));
            ms.WriteByte(Convert.ToByte('n'));
            ms.WriteByte(Convert.ToByte('g'));

            bytesWrote += 4;

            // ===========================
            // FLAGS: frames, bytes, TOC and scale are all present
            ms.WriteByte(0x00);
            ms.WriteByte(0x00);
            ms.WriteByte(0x00);
            ms.WriteByte(0x0F);

            bytesWrote += 4;

            // Total number of syncs
            WriteI4(ms, totalSyncs + 1);

            bytesWrote += 4;

            // The byte total covers the audio plus this whole header: bytesWrote (16 + xingOffset)
            // plus this field (4), the TOC (100) and the scale (4). With xingOffset 32 and
            // audioDataSize 100000 it is 100000 + 48 + 108 = 100156.
            WriteI4(ms, audioDataSize + bytesWrote + 4 + 100 + 4);
            // ================================= VBR END ==========================================


            // Write table of contents
            GenerateToc(ms);
            // A scale of -1 means none was given, so 48 is written instead.
            WriteI4(ms, scale == -1 ? 48 : scale);
        }

        public static void SaveXingStreamToFile(Stream ms, string filename, int presentXingTagSize, int leadingBytes)
        {
            // Rewinds so that CopyTo copies the whole header from its first byte.
            ms.Position = 0;

            var fileInfo = new FileInfo(filename);
            var fileLen = fileInfo.Length;
            var audioFileSize = fileLen;
            // The audio size is the file length minus the leading bytes and any existing tag. For
            // example, 500000 - 1000 - 417 = 498583.
            audioFileSize -= leadingBytes;

            // Audio data size after subtracting existing xing tag and id3v2
            if (presentXingTagSize > 0)
            {
                audioFileSize -= presentXingTagSize;
            }

            byte[] leadingData = new byte[leadingBytes];
            byte[] restOfData = new byte[audioFileSize];

            // The file is read fully and closed before it is moved, because the move fails while a
            // handle is open.
            using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                if (leadingBytes > 0)
                {
                    // Read leading data
                    stream.ReadExactly(leadingData, 0, leadingData.Length);
                }

                if (presentXingTagSize > 0)
                {
                    // Skip existing data
                    stream.Seek(presentXingTagSize, SeekOrigin.Current);
                }

                // Read rest of data
                stream.ReadExactly(restOfData, 0, restOfData.Length);
            }

            // Write original file as backup just in case
            var backupFileName = "(backup)" + Path.GetFileName(filename);
            var folderPath = Path.GetDirectoryName(filename);
            // With no folder, this returns before anything is moved or written, so the file stays
            // unchanged.
            if (string.IsNullOrEmpty(folderPath))
            {
                return;
            }
            backupFileName = Path.Combine(folderPath, backupFileName);
            backupFileName = FileSystemHelper.GenerateUniqueFilenameWithNumber(backupFileName);

            // Move it (not delete in case of potential holdups)
            File.Move(filename, backupFileName);
            if (File.Exists(filename)) File.Delete(filename);


            // The new file holds the leading data, then the new header, then the audio. The old
            // tag is left out.
            using (var stream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            {
                // Write leading data
                stream.Write(leadingData, 0, leadingData.Length);

                // Copy Xing Data back to original file
                ms.CopyTo(stream);

                // Lastly write the remains of original file data
                stream.Write(restOfData, 0, restOfData.Length);
            }
        }
    }
}
