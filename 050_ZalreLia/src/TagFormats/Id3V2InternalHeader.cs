using System;
using System.IO;
using System.Text;
using ZalreLia.TagFormats.ID3v2;

namespace ZalreLia.TagFormats
{
    /// <summary>
    /// The 10-byte ID3v2 tag header: "ID3", major and minor version, a flags byte and a sync-safe
    /// size.
    /// </summary>
    public class Id3V2InternalHeader
    {
        bool exists;
        byte majorVersion;
        byte minorVersion;
        int tagSize;
        bool unsynchronization;
        bool extendedHeader;
        bool experimental;
        bool footerPresent;
        bool brokenHeader;

        //In API hidden but theoretically it should be 2,3,4
        private bool validVersion
        {
            get { return (this.majorVersion >= 2 && this.majorVersion <= 4); }
        }
        public Id3V2InternalHeader()
        {
            this.exists = false;
            this.majorVersion = 4;
            this.minorVersion = 0;
            // -1 marks a header that was never loaded; ValidTag rejects it.
            this.tagSize = -1;
            this.unsynchronization = false;
            this.extendedHeader = false;
            this.experimental = false;
            this.footerPresent = false;
        }

        /// <summary>
        /// Prepares the header for writing: it sets the version from the save mode and clears every
        /// flag, so the written tag never claims unsynchronisation, an extended header or a footer.
        /// </summary>
        public void Update(int newTagSize, Id3V2TagModes tagModes)
        {
            this.tagSize = newTagSize;

            if (tagModes.SaveId3V24)
                this.majorVersion = 4;
            else
            {
                this.majorVersion = 3;
            }

            this.minorVersion = 0;
            this.unsynchronization = false;
            this.extendedHeader = false;
            this.experimental = false;
            this.footerPresent = false;
        }

        public void LoadFromStream(Stream stream)
        {
            this.brokenHeader = false;
            using (BinaryReader reader = new BinaryReader(stream, System.Text.Encoding.ASCII, true))
            {
                string fileIdentifier = new string(reader.ReadChars(3));
                this.exists = (fileIdentifier == "ID3");

                if (this.exists)
                {
                    this.majorVersion = reader.ReadByte();
                    this.minorVersion = reader.ReadByte();

                    byte flags = reader.ReadByte();
                    this.unsynchronization = ImTagHelpers.GetBit(flags, 7);
                    this.extendedHeader = ImTagHelpers.GetBit(flags, 6);
                    this.experimental = ImTagHelpers.GetBit(flags, 5);
                    this.footerPresent = ImTagHelpers.GetBit(flags, 4);

                    byte[] tagSizeAsBytes = new byte[4];
                    tagSizeAsBytes = reader.ReadBytes(4);
                    this.tagSize = Id3V2Helpers.ConvertToSyncSafeInteger(tagSizeAsBytes);

                    //Some times you get a file with a valid 
                    //ID3v2 3 header but corrupted file size
                    if (!(tagSize < stream.Length))
                    {
                        this.tagSize = 0;
                        this.brokenHeader = true;
                    }

                }
            }
        }

        public void SaveToStream(Stream stream)
        {
            byte[] fileIdentifierBytes = System.Text.Encoding.ASCII.GetBytes("ID3");
            stream.Write(fileIdentifierBytes, 0, fileIdentifierBytes.Length);
            stream.WriteByte(this.majorVersion);
            stream.WriteByte(this.minorVersion);

            //Construct Flags
            byte flags = 0;
            if (this.unsynchronization)
                flags = (byte)(flags + 128);
            if (this.extendedHeader)
                flags = (byte)(flags + 64);
            if (this.experimental)
                flags = (byte)(flags + 32);
            if (this.footerPresent)
                flags = (byte)(flags + 16);

            stream.WriteByte(flags);

            // Only the four flags above are written; other bits read from disk are not kept.
            ImTagHelpers.WriteSyncSafeInteger(stream, this.tagSize);
        }

        public int SizeOnDisc
        {
            get
            {
                if (this.exists == false)
                    return 0;

                // Adds the 10 header bytes and the 10 footer bytes if present, e.g. a size of 4096 takes 4106 bytes on disk.
                return this.tagSize + (this.footerPresent ? 20 : 10);
               
            }
        }


        /// <summary>
        /// Useful for those *lovely* taggers that write lots of padding
        /// on the end of the tag. Indicates whether the tag exists, has a valid
        /// major version and has a size greater than 0.
        /// </summary>
        public bool ValidTag
        {
            get
            {
                return (this.exists && this.validVersion && (this.tagSize > 0) && this.brokenHeader == false);
            }
        }

        /// <summary>
        /// Do Not Use. Use BaseTag Adjust Tag size instead as it can be called without
        /// the header existing
        /// </summary>
        /// <param name="newSize"></param>
        public void AdjustTagSize(int newSize)
        {
            this.tagSize = newSize;
        }

        public bool Exists
        {
            get
            {
                return exists;
            }
        }

        public int MajorVersion
        {
            get
            {
                return majorVersion;
            }
        }

        public int MinorVersion
        {
            get
            {
                return minorVersion;
            }
        }

        public bool Unsynchronization
        {
            get
            {
                return unsynchronization;
            }
        }

        public bool ExtendedHeader
        {
            get
            {
                return extendedHeader;
            }
        }

        public bool Experimental
        {
            get
            {
                return experimental;
            }
        }

        public bool FooterPresent
        {
            get
            {
                return footerPresent;
            }
        }

        /// <summary>
        /// Flagged whenA valid tag exists but no size and corrupts the padding calculations because
        /// we set the size to 0. 
        /// </summary>
        public bool BrokenHeader
        {
            get
            {
                return brokenHeader;
            }
        }

        public int TagSize
        {
            get
            {
                return tagSize;
            }
        }

    }
}
