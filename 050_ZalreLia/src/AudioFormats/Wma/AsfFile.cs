/*
 * Reads the header object at the start of an ASF stream into memory, keeps each child object's raw
 * bytes in order, and decodes duration, stream types, the five content-description strings,
 * extended descriptors and metadata-library records into editable properties. Render rebuilds the
 * header from that same list. Objects it does not regenerate are written back byte for byte. The
 * two description objects, and the header extension when needed, are rebuilt from the properties.
 * Padding is resized so the header keeps its original size when the new content fits, and Render
 * patches the total size and file-size fields, so the media data is expected to follow the
 * returned bytes directly.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using ZalreLia.TagFormats.Wma;

namespace ZalreLia.AudioFormats.Wma;

public sealed class AsfFile
{
    public static readonly Guid HeaderId=new("75B22630-668E-11CF-A6D9-00AA0062CE6C");
    public static readonly Guid FilePropertiesId=new("8CABDCA1-A947-11CF-8EE4-00C00C205365");
    public static readonly Guid StreamPropertiesId=new("B7DC0791-A9B7-11CF-8EE6-00C00C205365");
    public static readonly Guid ContentDescriptionId=new("75B22633-668E-11CF-A6D9-00AA0062CE6C");
    public static readonly Guid ExtendedContentDescriptionId=new("D2D0A440-E307-11D2-97F0-00A0C95EA850");
    public static readonly Guid HeaderExtensionId=new("5FBF03B5-A92E-11CF-8EE3-00C00C205365");
    public static readonly Guid MetadataLibraryId=new("44231C94-9498-49D1-A141-1D134E457054");
    public static readonly Guid PaddingId=new("1806D474-CADF-4509-A4BA-9AABCB96AAE8");
    public static readonly Guid AudioMediaId=new("F8699E40-5B4D-11CF-A8FD-00805F5C442B");
    public static readonly Guid VideoMediaId=new("BC19EFC0-5B4D-11CF-A8FD-00805F5C442B");
    static readonly Guid Reserved1Id=new("ABD3D211-A9BA-11CF-8EE6-00C00C205365");
    const int OBJECT_HEADER_SIZE=24;
    const int HEADER_OBJECT_SIZE=30;
    const int EXTENSION_HEADER_SIZE=46;
    const int FILE_SIZE_OFFSET=40;
    const int PLAY_DURATION_OFFSET=64;
    const int PREROLL_OFFSET=80;
    const int STREAM_TYPE_OFFSET=24;
    const int TYPE_SPECIFIC_LENGTH_OFFSET=64;
    const int TYPE_SPECIFIC_DATA_OFFSET=78;
    const int GROWTH_PADDING=4096;
    const int MAX_VALUE_LENGTH=ushort.MaxValue;
    sealed class AsfObject
    {
        public AsfObject(Guid id,byte[] data){Id=id;Data=data;}
        public Guid Id{get;}
        public byte[] Data{get;set;}
    }
    /// <summary>
    /// Top-level header children in file order, padding included; Render drops the padding and
    /// swaps regenerated objects in at the same position.
    /// </summary>
    readonly List<AsfObject>_objects=new();
    /// <summary>
    /// Children of the header extension, kept raw; only the metadata library among them is replaced
    /// on render.
    /// </summary>
    readonly List<AsfObject>_extensionObjects=new();
    /// <summary>
    /// The two trailing bytes of the header object, copied by Read and written back unchanged;
    /// these initial values apply only to an instance that was never read.
    /// </summary>
    byte[] _reserved={1,2};
    /// <summary>
    /// The 22 bytes after the extension's object header; while empty, RenderExtension writes its
    /// own fixed fields instead.
    /// </summary>
    byte[] _extensionReserved=[];
    /// <summary>
    /// Header size as read, which Render uses as the target size when sizing padding.
    /// </summary>
    public long OriginalHeaderSize{get;private set;}
    public bool HasExtension{get;private set;}
    public TimeSpan Duration{get;private set;}
    public string Title{get;set;}=string.Empty;
    public string Author{get;set;}=string.Empty;
    public string Copyright{get;set;}=string.Empty;
    public string Description{get;set;}=string.Empty;
    public string Rating{get;set;}=string.Empty;
    public List<AsfDescriptor>Descriptors{get;}=new();
    public List<AsfRecord>LibraryRecords{get;}=new();
    public List<AsfStream>Streams{get;}=new();
    /// <summary>
    /// Needs a seekable stream because it rewinds to position 0. The 30-byte header object is a
    /// GUID, a 64-bit total size, a 32-bit child count and two reserved bytes. The size is checked
    /// against the stream length and int.MaxValue because the whole header is loaded into one
    /// array.
    /// </summary>
    public static AsfFile Read(Stream stream)
    {
        var file=new AsfFile();
        Span<byte>header=stackalloc byte[HEADER_OBJECT_SIZE];
        stream.Position=0;
        if(stream.ReadAtLeast(header,HEADER_OBJECT_SIZE,false)<HEADER_OBJECT_SIZE||new Guid(header[..16])!=HeaderId)throw new InvalidDataException("Not an ASF file");
        var size=BinaryPrimitives.ReadUInt64LittleEndian(header[16..]);
        if(size<HEADER_OBJECT_SIZE||size>(ulong)stream.Length||size>int.MaxValue)throw new InvalidDataException("Invalid ASF header size");
        file.OriginalHeaderSize=(long)size;
        file._reserved=header.Slice(28,2).ToArray();
        var count=BinaryPrimitives.ReadUInt32LittleEndian(header[24..]);
        var data=new byte[size - HEADER_OBJECT_SIZE];
        stream.ReadExactly(data);
        var offset=0;
        // Stops after the declared count or when fewer than 24 bytes remain, so trailing bytes are
        // ignored; a child whose size is below 24 or runs past the header end throws.
        for(var i=0;i<(long)count&&offset+OBJECT_HEADER_SIZE<=data.Length;i++)
        {
            var objectSize=BinaryPrimitives.ReadUInt64LittleEndian(data.AsSpan(offset+16));
            if(objectSize<OBJECT_HEADER_SIZE||(ulong)(offset+(long)objectSize)>(ulong)data.Length)throw new InvalidDataException("Invalid ASF object size");
            var obj=new AsfObject(new Guid(data.AsSpan(offset,16)),data[offset..(offset+(int)objectSize)]);
            file._objects.Add(obj);
            file.Parse(obj);
            offset+=(int)objectSize;
        }
        return file;
    }
    /// <summary>
    /// Dispatches one top-level object by its GUID, and each branch first checks the minimum length
    /// it reads; objects with other GUIDs only stay in the raw list.
    /// </summary>
    void Parse(AsfObject obj)
    {
        var data=obj.Data;
        if(obj.Id==FilePropertiesId&&data.Length>=88)
        {
            // Play duration is in 100-ns units, the same as TimeSpan ticks, while preroll is in
            // milliseconds: 1,000,000,000 ticks with a preroll of 3000 gives 97 seconds. The
            // 88-byte check covers the preroll read at offset 80.
            var duration=BinaryPrimitives.ReadUInt64LittleEndian(data.AsSpan(PLAY_DURATION_OFFSET));
            var preroll=BinaryPrimitives.ReadUInt64LittleEndian(data.AsSpan(PREROLL_OFFSET));
            Duration=TimeSpan.FromTicks((long)duration)-TimeSpan.FromMilliseconds((double)preroll);
        }
        else if(obj.Id==StreamPropertiesId&&data.Length>=TYPE_SPECIFIC_DATA_OFFSET)
        {
            // The declared type-specific length is clamped to the bytes actually present after
            // offset 78.
            var length=Math.Min((int)BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(TYPE_SPECIFIC_LENGTH_OFFSET)),data.Length-TYPE_SPECIFIC_DATA_OFFSET);
            Streams.Add(new(new Guid(data.AsSpan(STREAM_TYPE_OFFSET,16)),data.AsSpan(TYPE_SPECIFIC_DATA_OFFSET,length).ToArray()));
        }
        else if(obj.Id==ContentDescriptionId)ParseContentDescription(data);
        else if(obj.Id==ExtendedContentDescriptionId)ParseExtendedContentDescription(data);
        else if(obj.Id==HeaderExtensionId&&data.Length>=EXTENSION_HEADER_SIZE)
        {
            HasExtension=true;
            // Bytes 24 to 46 hold a GUID, a 16-bit field and a 32-bit payload size;
            // RenderExtension reuses the first 18 and recomputes the size.
            _extensionReserved=data[OBJECT_HEADER_SIZE..EXTENSION_HEADER_SIZE];
            var offset=EXTENSION_HEADER_SIZE;
            // Unlike the top-level loop, a malformed child here ends the walk silently and keeps
            // the children already found.
            while(offset+OBJECT_HEADER_SIZE<=data.Length)
            {
                var size=BinaryPrimitives.ReadUInt64LittleEndian(data.AsSpan(offset+16));
                if(size<OBJECT_HEADER_SIZE||(ulong)(offset+(long)size)>(ulong)data.Length)break;
                var child=new AsfObject(new Guid(data.AsSpan(offset,16)),data[offset..(offset+(int)size)]);
                _extensionObjects.Add(child);
                if(child.Id==MetadataLibraryId)ParseMetadataLibrary(child.Data);
                offset+=(int)size;
            }
        }
    }
    void ParseContentDescription(byte[] data)
    {
        if(data.Length<34)return;
        var offset=34;
        var values=new string[5];
        for(var i=0;i<values.Length;i++)
        {
            var length=BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(OBJECT_HEADER_SIZE+(i * 2)));
            // Each length is clamped to the bytes left, so a truncated object yields shortened or
            // empty strings instead of an exception: with 40 bytes and declared lengths 10 and 10,
            // the first becomes 6 and the second 0.
            length=(ushort)Math.Min(length,Math.Max(0,data.Length-offset));
            values[i]=AsfDescriptor.ReadUnicode(data.AsSpan(offset,length));
            offset+=length;
        }
        (Title,Author,Copyright,Description,Rating)=(values[0],values[1],values[2],values[3],values[4]);
    }
    /// <summary>
    /// After a 16-bit count, entries start at 26: name length, name, 16-bit type, 16-bit value
    /// length, value. A truncated entry stops parsing and keeps the descriptors already added.
    /// </summary>
    void ParseExtendedContentDescription(byte[] data)
    {
        if(data.Length<26)return;
        var count=BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(OBJECT_HEADER_SIZE));
        var offset=26;
        for(var i=0;i<count&&offset+2<=data.Length;i++)
        {
            var nameLength=BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(offset));
            // Checks that the name and the following type and value-length fields all fit before
            // reading them.
            if(offset+2+nameLength+4>data.Length)break;
            var name=AsfDescriptor.ReadUnicode(data.AsSpan(offset+2,nameLength));
            offset+=2+nameLength;
            var type=(AsfDataType)BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(offset));
            var valueLength=BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(offset+2));
            offset+=4;
            if(offset+valueLength>data.Length)break;
            Descriptors.Add(AsfDescriptor.FromStored(name,type,data[offset..(offset+valueLength)]));
            offset+=valueLength;
        }
    }
    /// <summary>
    /// Each record has a 12-byte head (language, stream number, name length, type, 32-bit value
    /// length) followed by the name and then the value.
    /// </summary>
    void ParseMetadataLibrary(byte[] data)
    {
        if(data.Length<26)return;
        var count=BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(OBJECT_HEADER_SIZE));
        var offset=26;
        for(var i=0;i<count&&offset+12<=data.Length;i++)
        {
            var language=BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(offset));
            var stream=BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(offset+2));
            var nameLength=BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(offset+4));
            var type=(AsfDataType)BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(offset+6));
            var valueLength=BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(offset+8));
            offset+=12;
            // Adding the unsigned 32-bit value length makes this sum a long, so a huge length
            // stops the loop instead of wrapping.
            if(offset+nameLength+valueLength>data.Length)break;
            var name=AsfDescriptor.ReadUnicode(data.AsSpan(offset,nameLength));
            offset+=nameLength;
            LibraryRecords.Add(new(language,stream,name,type,data[offset..(offset+(int)valueLength)]));
            offset+=(int)valueLength;
        }
    }
    /// <summary>
    /// mediaLength is the size of everything that will follow the header and only feeds the
    /// file-size field.
    /// </summary>
    public byte[] Render(long mediaLength)
    {
        // Existing padding is discarded so it can be recomputed for the new size.
        var objects=_objects.Where(o=>o.Id!=PaddingId).ToList();
        Replace(objects,ContentDescriptionId,RenderContentDescription());
        Replace(objects,ExtendedContentDescriptionId,RenderExtendedContentDescription());
        // Without an existing extension, library records or an oversized descriptor, no header
        // extension is added.
        if(HasExtension||LibraryRecords.Count>0||Descriptors.Exists(IsOversized))Replace(objects,HeaderExtensionId,RenderExtension());
        var rendered=HEADER_OBJECT_SIZE+objects.Sum(o=>(long)o.Data.Length);
        // Padding keeps the header at its original size when possible: an original of 5000 and a
        // rendered 4800 give a 200-byte padding object. A gap of 1 to 23 bytes cannot hold an
        // object header, and a negative gap means the header grew, so both add a 4096-byte padding
        // object instead; an exact fit adds none.
        var padding=OriginalHeaderSize-rendered;
        if(padding>=OBJECT_HEADER_SIZE)objects.Add(new(PaddingId,RenderObject(PaddingId,new byte[padding-OBJECT_HEADER_SIZE])));
        else if(padding!=0)objects.Add(new(PaddingId,RenderObject(PaddingId,new byte[GROWTH_PADDING-OBJECT_HEADER_SIZE])));
        using var stream=new MemoryStream();
        stream.Write(HeaderId.ToByteArray());
        // Placeholder for the total size, patched once the final length is known.
        stream.Write(new byte[8]);
        stream.Write(BitConverter.GetBytes((uint)objects.Count));
        stream.Write(_reserved);
        foreach(var obj in objects)stream.Write(obj.Data);
        var result=stream.ToArray();
        BinaryPrimitives.WriteUInt64LittleEndian(result.AsSpan(16),(ulong)result.Length);
        var position=HEADER_OBJECT_SIZE;
        // Walks the objects again to find where File Properties lands in the result and stores the
        // header length plus mediaLength at its byte 40.
        foreach(var obj in objects)
        {
            if(obj.Id==FilePropertiesId&&obj.Data.Length>=48)
                BinaryPrimitives.WriteUInt64LittleEndian(result.AsSpan(position+FILE_SIZE_OFFSET),(ulong)result.Length+(ulong)mediaLength);
            position+=obj.Data.Length;
        }
        return result;
    }
    /// <summary>
    /// Replaces only the first object with the GUID and keeps its position; if none exists, the new
    /// object goes at the end.
    /// </summary>
    static void Replace(List<AsfObject>objects,Guid id,byte[] data)
    {
        var index=objects.FindIndex(o=> o.Id==id);
        if(index>=0)objects[index]=new(id,data);
        else objects.Add(new(id,data));
    }
    /// <summary>
    /// Prefixes the payload with a 24-byte object header: the GUID and a 64-bit size that counts
    /// those 24 bytes.
    /// </summary>
    static byte[] RenderObject(Guid id,ReadOnlySpan<byte>payload)
    {
        var data=new byte[OBJECT_HEADER_SIZE+payload.Length];
        id.ToByteArray().CopyTo(data,0);
        BinaryPrimitives.WriteUInt64LittleEndian(data.AsSpan(16),(ulong)data.Length);
        payload.CopyTo(data.AsSpan(OBJECT_HEADER_SIZE));
        return data;
    }
    /// <summary>
    /// Emits the low 16 bits of value, low byte first.
    /// </summary>
    static byte[] Word(int value)=> [(byte)value,(byte)(value >> 8)];
    byte[] RenderContentDescription()
    {
        var values=new[]{Title,Author,Copyright,Description,Rating}.Select(v=> FitUnicode(v!)).ToArray();
        using var payload=new MemoryStream();
        // All five lengths come before all five strings, the same layout ParseContentDescription
        // reads.
        foreach(var value in values)payload.Write(Word(value.Length));
        foreach(var value in values)payload.Write(value);
        return RenderObject(ContentDescriptionId,payload.ToArray());
    }
    byte[] RenderExtendedContentDescription()
    {
        using var payload=new MemoryStream();
        // Oversized non-Unicode descriptors are written by RenderMetadataLibrary instead, so each
        // descriptor lands in exactly one object.
        var descriptors=Descriptors.Where(d=>!IsOversized(d)).ToList();
        payload.Write(Word(descriptors.Count));
        foreach(var descriptor in descriptors)
        {
            var name=AsfDescriptor.RenderUnicode(descriptor.Name);
            // Only Unicode values over 65535 bytes are cut down to fit the 16-bit length; other
            // types over that size go to the metadata library instead.
            var value=descriptor.Type==AsfDataType.Unicode&&descriptor.Value.Length>MAX_VALUE_LENGTH?FitUnicode(descriptor.ToString()):descriptor.Value;
            payload.Write(Word(name.Length));
            payload.Write(name);
            payload.Write(Word((ushort)descriptor.Type));
            payload.Write(Word(value.Length));
            payload.Write(value);
        }
        return RenderObject(ExtendedContentDescriptionId,payload.ToArray());
    }
    static bool IsOversized(AsfDescriptor descriptor)=>descriptor.Type!=AsfDataType.Unicode&&descriptor.Value.Length>MAX_VALUE_LENGTH;
    /// <summary>
    /// Returns the rendered text when it fits a 16-bit length; otherwise it re-renders only the
    /// first 32766 characters.
    /// </summary>
    static byte[] FitUnicode(string text)
    {
        var rendered=AsfDescriptor.RenderUnicode(text);
        return rendered.Length<=MAX_VALUE_LENGTH?rendered:AsfDescriptor.RenderUnicode(text[..(ushort.MaxValue / 2 - 1)]);
    }
    byte[] RenderMetadataLibrary()
    {
        using var payload=new MemoryStream();
        // Oversized descriptors are appended after the existing records with language and stream
        // 0.
        var records=LibraryRecords.Concat(Descriptors.Where(IsOversized).Select(d=>new AsfRecord(0,0,d.Name,d.Type,d.Value))).ToList();
        payload.Write(Word(records.Count));
        foreach(var record in records)
        {
            var name=AsfDescriptor.RenderUnicode(record.Name);
            payload.Write(Word(record.Language));
            payload.Write(Word(record.Stream));
            payload.Write(Word(name.Length));
            payload.Write(Word((ushort)record.Type));
            payload.Write(BitConverter.GetBytes((uint)record.Value.Length));
            payload.Write(name);
            payload.Write(record.Value);
        }
        return RenderObject(MetadataLibraryId,payload.ToArray());
    }
    /// <summary>
    /// Rebuilds the extension from its saved children with a fresh metadata library; when there are
    /// no records, a library with a zero count is still added.
    /// </summary>
    byte[] RenderExtension()
    {
        var objects=_extensionObjects.ToList();
        Replace(objects,MetadataLibraryId,RenderMetadataLibrary());
        var payload=objects.SelectMany(c=> c.Data).ToArray();
        using var stream=new MemoryStream();
        // A saved 22-byte block supplies the GUID and the 16-bit field, while the payload size is
        // always rewritten; an extension that was never read gets Reserved1Id and the value 6.
        if(_extensionReserved.Length==22)stream.Write(_extensionReserved.AsSpan(0,18));
        else {stream.Write(Reserved1Id.ToByteArray());stream.Write(Word(6));}
        stream.Write(BitConverter.GetBytes((uint)payload.Length));
        stream.Write(payload);
        return RenderObject(HeaderExtensionId,stream.ToArray());
    }
}
