/*
 * Parses one 10-byte ID3v2 frame header: a 4-character key, a 4-byte size, a status flag byte and
 * a format flag byte. The size is read sync-safe only in TrueId3V24 mode, and the format flags sit
 * at different bit positions for v2.4 and v2.3. Frame classes read Size and DataLengthIndicator
 * from here, and Invalidate returns it to a non-existent state.
 */
using System.IO;
using ZalreLia.TagFormats.ID3v2;

namespace ZalreLia.TagFormats
{
    /// <summary>
    /// ID3v2 Frame Header Implementation - Both v3 and V4
    /// </summary>
    public class Id3V2FrameHeader
    {
        bool exists;
        string key;
        long size;

        bool tagAlterPreservation;
        bool fileAlterPreservation;
        bool readOnly;
        bool compression;
        bool encryption;
        bool groupingIdentity;
        /// <summary>
        /// Filled as an out value by the size helper while the size is read.
        /// </summary>
        string firstFourBytesAsString;

        //Unsynch flag
        bool unsynchronization;
        bool dataLengthIndicator;

        public bool DataLengthIndicator
        {
            get { return this.dataLengthIndicator; }
        }

        public bool Compression
        {
            get
            {
                return compression;
            }
        }

        public bool Unsynchronization
        {
            get
            {
                return unsynchronization;
            }
        }
        public void LoadFromStream(BinaryReader reader, Id3V2TagModes tagModes)
        {
            // Set before anything is checked; a zero-filled header still counts as existing, and
            // IsPadding tells it apart.
            this.exists = true;

            this.key = new string(reader.ReadChars(4));
            if (tagModes.TrueId3V24)
                this.size = Id3V2Helpers.GetId3V2SyncSafeSizeFromStream(reader.BaseStream, out this.firstFourBytesAsString);
            else
                this.size = Id3V2Helpers.GetId3V2SizeFromStream(reader.BaseStream, out this.firstFourBytesAsString);

            byte statusFlags = reader.ReadByte();
            this.tagAlterPreservation = ImTagHelpers.GetBit(statusFlags, 7);
            this.fileAlterPreservation = ImTagHelpers.GetBit(statusFlags, 6);
            this.readOnly = ImTagHelpers.GetBit(statusFlags, 5);


            byte formatFlags = reader.ReadByte();
            // v2.4 lays the format byte out as %0h00kmnp: grouping bit 6, compression bit 3,
            // encryption bit 2, unsynchronisation bit 1, data length indicator bit 0.
            if (tagModes.TrueId3V24)
            {
                this.groupingIdentity = ImTagHelpers.GetBit(formatFlags, 6);
                this.compression = ImTagHelpers.GetBit(formatFlags, 3);
                this.encryption = ImTagHelpers.GetBit(formatFlags, 2);

                this.unsynchronization = ImTagHelpers.GetBit(formatFlags, 1);
                // When set, the frame data begins with a 4-byte data length, which Id3V2TextFrame
                // leaves out of the body it unsynchronizes.
                this.dataLengthIndicator = ImTagHelpers.GetBit(formatFlags, 0);
            }
            else
            {
                // v2.3 holds %ijk00000 here, and no frame unsynchronisation or data length indicator.
                this.compression = ImTagHelpers.GetBit(formatFlags, 7);
                this.encryption = ImTagHelpers.GetBit(formatFlags, 6);
                this.groupingIdentity = ImTagHelpers.GetBit(formatFlags, 5);
            }
        }

        public bool IsPadding
        {
            // Padding is a zero key with zero size; an invalidated header has size -1 and an empty
            // key, so it never counts as padding.
            get { return ((key == "\0\0\0\0") && (size == 0)); }
        }

        public void Invalidate()
        {
            this.exists = false;
            this.key = string.Empty;
            // -1 marks "no size", kept distinct from the 0 that padding has.
            this.size = -1;
            this.tagAlterPreservation = false;
            this.fileAlterPreservation = false;
            this.readOnly = false;
            this.compression = false;
            this.encryption = false;
            this.groupingIdentity = false;
            this.unsynchronization = false;
            this.dataLengthIndicator = false;
        }

        public bool Exists
        {
            get
            {
                return exists;
            }
        }

        public string Key
        {
            get
            {
                return key;
            }
            set
            {
                key = value;
            }
        }

        public long Size
        {
            get
            {
                return size;
            }
        }

        public string FirstFourBytesAsString
        {
            get { return firstFourBytesAsString; }
        }



    }
}
