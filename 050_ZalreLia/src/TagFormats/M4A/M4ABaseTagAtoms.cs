/*
 * Reads and writes the items of an M4A metadata list, with one class per payload shape: UTF-8
 * text, a 16-bit integer, a track or disc pair, a boolean byte, picture data with its container, a
 * custom entry made of three sub-atoms, and raw unknown bytes. Most loaders use `Size`, set
 * beforehand, to bound how many payload bytes they read. Saving computes the frame size from the
 * current values. It then writes an item header with that size, a nested data atom eight bytes
 * smaller, and the payload. Each size method and its matching save method must therefore agree
 * byte for byte.
 */
using System;
using System.IO;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.AudioFormats.M4A;

namespace ZalreLia.TagFormats.M4A
{
    public class M4ABaseTagAtom : BaseTagField
    {
        /// <summary>
        /// Cached total size in bytes, headers included; subclasses overwrite it every time they
        /// compute their size.
        /// </summary>
        protected long frameSize;

        public string Content { get; set; }
        public short Int16Value { get; set; }
        public short Current { get; set; }
        public short Total { get; set; }

        protected virtual void updateTagSize() 
        { 
        }

        /// <summary>
        /// The base class returns the cached value as it stands; each subclass overrides this to
        /// recompute the size from its current content.
        /// </summary>
        protected override long getFrameSize()
        {
            return frameSize;
        }

        /// <summary>
        /// Returns the field without recomputing it, so it reflects the last size computation, or
        /// zero before any has run.
        /// </summary>
        public long TotalFrameSize { get { return frameSize; } }

        /// <summary>
        /// The base load only records where the atom began and reads nothing.
        /// </summary>
        public override void LoadFromStream(Stream stream, bool unsynchroization = false)
        {
            offsetInStream = stream.Position;
        }

        public virtual void SaveToStream(Stream stream, IIMTagSettings session)
        {
        }

        public M4ABaseTagAtom()
        {
        }

        public M4ABaseTagAtom(string key)
        {
            Key = key;
        }
    }

    public class M4ATextTagAtom : M4ABaseTagAtom
    {
        public M4ATextTagAtom(string key)
            : base(key)
        { }

        public int Size { get; set; }

        protected override long getFrameSize()
        {
            // The 24 bytes cover the item header (8), the data header (8), a flags word (4) and a
            // reserved word (4). For example, Content "abc" gives 27. Content must not be null, or
            // `GetByteCount` throws.
            frameSize = 24 + System.Text.Encoding.UTF8.GetByteCount(Content);
            return frameSize;
        }

        protected override bool getExists()
        {
            // Null or empty text counts as absent.
            return !String.IsNullOrEmpty(Content);
        }

        /// <summary>
        /// Expects the stream at the start of the item header and `Size` to hold the full item
        /// size, so the text length is `Size` minus the 24 bytes of headers and flags.
        /// </summary>
        public override void LoadFromStream(Stream stream, bool unsynchroization = false)
        {
            offsetInStream = stream.Position;
            stream.Position += 8; // Atom name
            stream.Position += 8; // data + version/flags
            Content = M4AHelpers.GetStringUtf8(stream,  Size - 24);
        }

        public override void SaveToStream(Stream stream, IIMTagSettings session)
        {
            // The outer size covers everything, while the nested data atom leaves out the outer
            // 8-byte header: 27 and 19 for "abc".
            M4AHelpers.WriteAtomHeader(stream, Key, (int)FrameSize);
            M4AHelpers.WriteAtomHeader(stream, "data", (int)(FrameSize - 8));
            M4AHelpers.WriteBigEndian(stream, M4AHelpers.GetFlagsForTextAtom(Key));
            M4AHelpers.WriteBigEndian(stream, 0);

            Byte[] data = System.Text.Encoding.UTF8.GetBytes(Content);
            stream.Write(data, 0, data.Length);
        }
    }

    public class M4AInt16TagAtom : M4ABaseTagAtom
    {
        public M4AInt16TagAtom(string key)
            : base(key)
        { }

        public int Size { get; set; }

        protected override long getFrameSize()
        {
            // The same 24 bytes of headers and flags plus a 2-byte value.
            frameSize = 24 + 2;
            return frameSize;
        }

        protected override bool getExists()
        {
            // Zero or negative values count as absent and are not saved.
            return Int16Value > 0;
        }

        public override void LoadFromStream(Stream stream, bool unsynchroization = false)
        {
            offsetInStream = stream.Position;
            stream.Position += 8; // Atom name
            stream.Position += 8; // data + version/flags
            Int16Value = (short)M4AHelpers.GetBytes(stream, 2);
        }

        public override void SaveToStream(Stream stream, IIMTagSettings session)
        {
            M4AHelpers.WriteAtomHeader(stream, Key, (int)FrameSize);
            M4AHelpers.WriteAtomHeader(stream, "data", (int)(FrameSize - 8));
            M4AHelpers.WriteBigEndian(stream, M4AHelpers.GetFlagsForInt16Atom(Key));
            M4AHelpers.WriteBigEndian(stream, 0);
            M4AHelpers.WriteBigEndian16Bit(stream, Int16Value);
        }
    }

    public class M4ATrackTagAtom : M4ABaseTagAtom
    {
        public M4ATrackTagAtom(string key)
            : base(key)
        { }

        public int Size { get; set; }

        protected override bool getExists()
        {
            return Current > 0 || Total > 0;
        }

        protected override long getFrameSize()
        {
            // 24 bytes of headers and flags plus 6 payload bytes: a leading pad, the current value
            // and the total. `trkn` items carry 2 more trailing bytes, giving 32.
            frameSize = 24 + 6;

            if (Key == "trkn")
                frameSize += 2;
            return frameSize;
        }

        public override void LoadFromStream(Stream stream, bool unsynchroization = false)
        {
            offsetInStream = stream.Position;
            stream.Position += 8; // Atom name
            stream.Position += 8; // data + version/flags
            // Skips the 2-byte leading pad in front of the current/total pair.
            stream.Position += 2;

            Current = (short)M4AHelpers.GetBytes(stream, 2);
            Total = (short)M4AHelpers.GetBytes(stream, 2);

            // Skips any bytes past the 30 read so far, such as the 2 trailing pad bytes of a
            // 32-byte `trkn` item, so the stream ends at the next item.
            if (Size > 30)
                stream.Position += (Size - 30);
        }

        public override void SaveToStream(Stream stream, IIMTagSettings session)
        {
            M4AHelpers.WriteAtomHeader(stream, Key, (int)FrameSize);
            M4AHelpers.WriteAtomHeader(stream, "data", (int)(FrameSize - 8));

            // The flags word and the reserved word are both written as zero for this type.
            M4AHelpers.WriteBigEndian(stream, 0);
            M4AHelpers.WriteBigEndian(stream, 0);

            
            M4AHelpers.WriteBigEndian16Bit(stream, 0);

            // Negative values are written as zero. For example, `trkn` with Current 3 and Total 12
            // writes the payload 00 00 00 03 00 0C 00 00.
            Int16 b = Current;
            if (b < 0) b = 0;
            M4AHelpers.WriteBigEndian16Bit(stream, b);

            b = Total;
            if (b < 0) b = 0;
            M4AHelpers.WriteBigEndian16Bit(stream, b);

            // This trailing pad matches the 2 extra bytes counted in the frame size.
            if (Key == "trkn")
            {
                M4AHelpers.WriteBigEndian16Bit(stream, 0);
            }
        }
    }

    public class M4ABooleanTagAtom : M4ABaseTagAtom
    {
        public M4ABooleanTagAtom(string key)
            : base(key)
        { }

        public Boolean BoolValue { get; set; }
        public int Size { get; set; }

        protected override bool getExists()
        {
            // Always reports the item as present, so a false value is saved too.
            return true;
        }

        protected override long getFrameSize()
        {
            // The 24 bytes of headers and flags plus a single value byte.
            frameSize = 24 + 1;
            return frameSize;
        }

        public override void LoadFromStream(Stream stream, bool unsynchroization = false)
        {
            offsetInStream = stream.Position;
            stream.Position += 8; // Atom name
            stream.Position += 8; // data + version/flags
            Byte b = (Byte)stream.ReadByte();
            // Only a byte equal to 1 reads as true; any other value, including other nonzero
            // bytes, reads as false.
            BoolValue = (b == 1);
        }

        public override void SaveToStream(Stream stream, IIMTagSettings session)
        {
            M4AHelpers.WriteAtomHeader(stream, Key, (int)FrameSize);
            M4AHelpers.WriteAtomHeader(stream, "data", (int)(FrameSize - 8));
            M4AHelpers.WriteBigEndian(stream, 21); // Content type flags
            M4AHelpers.WriteBigEndian(stream, 0);
            if (BoolValue)
                stream.WriteByte(1);
            else
                stream.WriteByte(0);
        }
    }

    public class M4APictureAtom : M4ABaseTagAtom
    {
        public M4APictureAtom()
        { }

        public M4APictureAtom(string key)
            : base(key)
        { }

        public M4APictureFormats PictureFormat { get; set; }
        public Byte[] PictureData { get; set; }
        public Boolean Valid { get; set; }
        public int Size { get; set; }

        protected override long getFrameSize()
        {
            // 16 covers the data header (8), the format word (4) and the reserved word (4). No key
            // header is counted because the container writes that once. PictureData must not be
            // null.
            frameSize = 16 + PictureData.Length;
            return frameSize;
        }

        public override void LoadFromStream(Stream stream, bool unsynchroization = false)
        {
            // Reads the child header; only a child named "data" is parsed and marked valid.
            M4AAtom a = new M4AAtom();
            a.LoadFromStream(stream);

            Valid = (a.Name == "data");
            // Rejects a size smaller than the fixed part (16 for data, 8 otherwise) or larger than
            // the bytes left, before anything is allocated.
            if (a.Size < (Valid ? 16 : 8) || a.Size - 8 > stream.Length - stream.Position)
                throw new InvalidDataException("Invalid atom size.");

            if (Valid)
            {
                int format = M4AHelpers.GetBytes(stream, 4);
                PictureFormat = (M4APictureFormats)format;

                stream.Position += 4;
                PictureData = new Byte[a.Size - 16];
                stream.Read(PictureData, 0, PictureData.Length);

                // When the payload starts with the checked signature bytes, the format is set to
                // JPEG regardless of the stored format word.
                if (PictureData.Length >= 10 && PictureData[0] == 0xFF && PictureData[1] == 0xD8 && PictureData[2] == 0xFF && PictureData[3] == 0xE0 && PictureData[6] == 0x4A && PictureData[7] == 0x46 && PictureData[8] == 0x49 && PictureData[9] == 0x46)
                    PictureFormat = M4APictureFormats.JPEG;
            }
            else
            {
                // A child that is not a data atom is skipped whole and leaves `Valid` false, so
                // the container drops it.
                stream.Position += (a.Size - 8);
            }
        }

        public override void SaveToStream(Stream stream, IIMTagSettings session)
        {
            M4AHelpers.WriteAtomHeader(stream, "data", (int)FrameSize);
            M4AHelpers.WriteBigEndian(stream, (int)PictureFormat); // content flags
            M4AHelpers.WriteBigEndian(stream, 0); 
            stream.Write(PictureData, 0, PictureData.Length);
        }

        /// <summary>
        /// Gives an extension only for JPEG and PNG; any other format yields an empty string, which
        /// makes the MIME type just "image/".
        /// </summary>
        private String getFileExtension
        {
            get
            {
                if (PictureFormat == M4APictureFormats.JPEG)
                    return "jpg";
                else if (PictureFormat == M4APictureFormats.PNG)
                    return "png";
                else return String.Empty;
            }
        }

        public Abstractions.Types.ImPictureFrame MapToImPictureFrame()
        {
            Abstractions.Types.ImPictureFrame pic = new Abstractions.Types.ImPictureFrame
                                           {
                                               Data = PictureData,
                                               Description = String.Empty,
                                               MIMEType = "image/" + getFileExtension,
                                               PictureType = Abstractions.Types.ImPictureTypes.Other
                                           };

            return pic;
        }

        public void MapFromIMPictureFrame(Abstractions.Types.ImPictureFrame pic)
        {
            // Matches substrings of the lower-cased type, so "image/JPEG" and "image/jpg" both
            // become JPEG. The jpg/jpeg test runs before the png test.
            string format = pic.MIMEType.ToLower();
            string ext = String.Empty;

            if (format.IndexOf("jpg") != -1 || format.IndexOf("jpeg") != -1)
                ext = "jpg";
            else if (format.IndexOf("png") != -1)
                ext = "png";

            // An unrecognized MIME type leaves the existing data and format unchanged.
            if (!String.IsNullOrEmpty(ext))
            {
                PictureData = pic.Data;
                if (ext == "jpg")
                    PictureFormat = M4APictureFormats.JPEG;
                else
                {
                    PictureFormat = M4APictureFormats.PNG;
                }
            }
        }
    }

    public class M4APictureContainerAtom : M4ABaseTagAtom
    {
        /// <summary>
        /// Holds only valid data children; their order is the order in which they are saved.
        /// </summary>
        readonly System.Collections.Generic.List<M4APictureAtom> atomList = new System.Collections.Generic.List<M4APictureAtom>();
        public M4APictureContainerAtom(string key)
            : base(key)
        { }

        public System.Collections.Generic.List<M4APictureAtom> AtomList
        {
            get
            {
                return atomList;
            }
        }
        public int Size { get; set; }
        
        protected override bool getExists()
        {
            return atomList.Count > 0;
        }

        protected override long getFrameSize()
        {
            // Sums the children's sizes plus this atom's 8-byte header. For example, pictures of
            // 1000 and 2000 bytes give 1016 + 2016 + 8 = 3040.
            int size = 0;
            foreach (M4APictureAtom atom in atomList)
            {
                size += (int)atom.FrameSize;
            }
            frameSize = size + 8;
            return frameSize;
        }

        /// <summary>
        /// Each call consumes one child from the stream; invalid children are read past but never
        /// added.
        /// </summary>
        void addPictureAtom(Stream stream)
        {
            M4APictureAtom atom = new M4APictureAtom();
            atom.LoadFromStream(stream);
            if(atom.Valid)
                atomList.Add(atom);
        }

        public override void LoadFromStream(Stream stream, bool unsynchroization = false)
        {
            long startOfAtom = stream.Position;
            // The bound treats `Size` as including an 8-byte header the stream is already past.
            // The loop also stops at the end of the stream, so truncated input ends it.
            while (stream.Position < startOfAtom + Size - 8 && stream.Position < stream.Length)
                addPictureAtom(stream);
        }

        public override void SaveToStream(Stream stream, IIMTagSettings session)
        {
            // Writes the key header once; each child then writes its own data header.
            M4AHelpers.WriteAtomHeader(stream, Key, (int)FrameSize);
            foreach (M4APictureAtom atom in atomList)
            {
                atom.SaveToStream(stream, session);
            }
        }
    }

    public class M4ACustomTagAtom : M4ABaseTagAtom
    {
        public M4ACustomTagAtom(string key)
            : base(key)
        { }

        public String Namespace { get; set; }
        public String Description { get; set; }

        public int Size { get; set; }

        protected override long getFrameSize()
        {
            // Adds the 8-byte item header, the mean sub-atom (size, type and flags words plus the
            // namespace), the name sub-atom (the same three words plus the description), and the
            // data sub-atom (size and type plus 8 bytes of flags and reserved, then the content).
            // For example, lengths of 3, 4 and 5 bytes give 8 + 15 + 16 + 21 = 60.
            frameSize = 4 + 4 + 4 + 4 + 4 + System.Text.Encoding.UTF8.GetByteCount(Namespace) + 4 + 4 + 4 + System.Text.Encoding.UTF8.GetByteCount(Description) + 4 + 4 + 8 + System.Text.Encoding.UTF8.GetByteCount(Content);
            return frameSize;
        }

        /// <summary>
        /// Starts just past the item header and reads three sub-atoms in a fixed order. Each
        /// string's length is the sub-atom size minus its header and flags bytes.
        /// </summary>
        public override void LoadFromStream(Stream stream, bool unsynchroization = false)
        {
            int frameLength = M4AHelpers.GetBytes(stream, 4);
            string type = M4AHelpers.GetString(stream, 4);
            stream.Position += 4;
            Namespace = M4AHelpers.GetStringUtf8(stream, frameLength - 8 - 4);

            frameLength = M4AHelpers.GetBytes(stream, 4);
            type = M4AHelpers.GetString(stream, 4);
            stream.Position += 4;
            Description = M4AHelpers.GetStringUtf8(stream, frameLength - 8 - 4);

            frameLength = M4AHelpers.GetBytes(stream, 4);
            type = M4AHelpers.GetString(stream, 4);
            stream.Position += 8;
            // The data sub-atom carries 8 bytes of flags and reserved data, so 16 bytes are
            // subtracted in all.
            Content = M4AHelpers.GetStringUtf8(stream, frameLength - 8 - 8);
        }

        public override void SaveToStream(Stream stream, IIMTagSettings session)
        {
            M4AHelpers.WriteAtomHeader(stream, Key, (int)FrameSize);
            
            int zero = 0;
            // Each sub-atom length matches what the frame size counts; for example, a 3-byte
            // namespace gives 15.
            int length = System.Text.Encoding.UTF8.GetByteCount(Namespace) + 8 + 4;
            string content = "mean";
            M4AHelpers.WriteBigEndian(stream, length);
            Byte[] data = System.Text.Encoding.UTF8.GetBytes(content);
            stream.Write(data, 0, data.Length);
            M4AHelpers.WriteBigEndian(stream, zero);
            data = System.Text.Encoding.UTF8.GetBytes(Namespace);
            stream.Write(data, 0, data.Length);

            length = System.Text.Encoding.UTF8.GetByteCount(Description) + 8 + 4;
            content = "name";
            M4AHelpers.WriteBigEndian(stream, length);
            data = System.Text.Encoding.UTF8.GetBytes(content);
            stream.Write(data, 0, data.Length);
            M4AHelpers.WriteBigEndian(stream, zero);
            data = System.Text.Encoding.UTF8.GetBytes(Description);
            stream.Write(data, 0, data.Length);

            length = System.Text.Encoding.UTF8.GetByteCount(Content) + 8 + 8;
            content = "data";
            M4AHelpers.WriteBigEndian(stream, length);
            data = System.Text.Encoding.UTF8.GetBytes(content);
            stream.Write(data, 0, data.Length);
            // The data sub-atom gets a flags word of 1 and then a zero reserved word.
            M4AHelpers.WriteBigEndian(stream, 1);
            M4AHelpers.WriteBigEndian(stream, 0);
            data = System.Text.Encoding.UTF8.GetBytes(Content);
            stream.Write(data, 0, data.Length);
        }
    }

    public class M4AUnknownTagAtom : M4ABaseTagAtom
    {
        public Byte[] Data;

        public M4AUnknownTagAtom(string key)
            : base(key)
        { }

        public int Size { get; set; }

        protected override bool getExists()
        {
            // Data must be loaded or assigned before existence or size is asked for.
            return Data.Length > 0;
        }

        protected override long getFrameSize()
        {
            frameSize = 4 + 4 + Data.Length;
            return frameSize;
        }

        public override void LoadFromStream(Stream stream, bool unsynchroization = false)
        {
            // `Size` includes an 8-byte header the stream is already past, so the payload is
            // `Size` minus 8. It is checked against the bytes left before allocating.
            offsetInStream = stream.Position;
            if (Size < 8 || Size - 8 > stream.Length - stream.Position)
                throw new InvalidDataException("Invalid atom size.");
            Data = new Byte[Size - 8];
            stream.Read(Data, 0, Data.Length);
        }

        public override void SaveToStream(Stream stream, IIMTagSettings session)
        {
            M4AHelpers.WriteAtomHeader(stream, Key, (int)FrameSize);
            // Writes the raw bytes unchanged behind a newly written header of 8 plus their length.
            stream.Write(Data, 0, Data.Length);
        }
    }
}
