#region Using Directives
using System;
using System.Buffers.Binary;
using System.Linq;
using System.Text;
#endregion

namespace ZalreLia.TagFormats.Wma;

/// <summary>
/// A WMA metadata value, typed and pre-serialised the way it sits on disk.
/// </summary>
/// <remarks>
/// <para>
/// <see cref="FromText"/>, <see cref="FromBytes"/> and <see cref="FromNumber"/> cover the
/// three value kinds we write; <see cref="FromStored"/> rebuilds a descriptor from a stored
/// attribute.
/// </para>
/// <para>
/// <see cref="Value"/> is the exact byte payload as it is stored — for a string that means
/// UTF-16 with a trailing NUL. GUID values are rendered in the braced <c>B</c> format in
/// upper case.
/// </para>
/// </remarks>
public sealed class AsfDescriptor
{
    private readonly string  _text;
    private readonly long    _number;
    private readonly byte[]  _value;
#region Constructors
    private AsfDescriptor(string name, AsfDataType type, byte[] value, string text, long number)
    {
        Name     = name;
        Type     = type;
        _value   = value;
        _text    = text;
        _number  = number;
    }
#endregion

#region Properties
    /// <summary>The descriptor name, exactly as stored.</summary>
    public string Name { get; }

    /// <summary>The value type.</summary>
    public AsfDataType Type { get; }

    /// <summary>The value payload exactly as stored on disk.</summary>
    public byte[] Value => _value;
#endregion

#region Factories
    /// <summary>Builds a Unicode (UTF-16, NUL-terminated) descriptor.</summary>
    public static AsfDescriptor FromText(string name, string text)
    {
        return new(name, AsfDataType.Unicode, RenderUnicode(text), text, 0);
    }

    /// <summary>Builds a Bytes descriptor. The value is stored and written as-is.</summary>
    public static AsfDescriptor FromBytes(string name, byte[] value)
    {
        return new(name, AsfDataType.Bytes, value, null, 0);
    }

    /// <summary>Builds a numeric descriptor of the requested integer width.</summary>
    public static AsfDescriptor FromNumber(string name, AsfDataType type, long number)
    {
        // Every type other than Word and QWord, including Bool and DWord, gets a four-byte
        // payload.
        byte[] payload = new byte[type == AsfDataType.Word ? 2 : type == AsfDataType.QWord ? 8 : 4];

        if (type == AsfDataType.Word)
        {
            // Only the low 16 bits are kept, so 65537 is written as 1; the untruncated number is
            // still kept for ToString and ToBool.
            BinaryPrimitives.WriteUInt16LittleEndian(payload, (ushort)number);
        }
        else if (type == AsfDataType.QWord)
        {
            BinaryPrimitives.WriteInt64LittleEndian(payload, number);
        }
        else
        {
            // Only the low 32 bits are written here, while the full number is kept for ToString
            // and ToBool.
            BinaryPrimitives.WriteUInt32LittleEndian(payload, (uint)number);
        }

        return new(name, type, payload, null, number);
    }

    /// <summary>Rebuilds a descriptor from a value read off disk.</summary>
    /// <remarks>
    /// Where the type is wider than the payload there is nothing trustworthy to decode, so
    /// the numeric value is left at zero rather than throwing.
    /// </remarks>
    public static AsfDescriptor FromStored(string name, AsfDataType type, byte[] value)
    {
        switch (type)
        {
            case AsfDataType.Unicode:
                return new(name, type, value, ReadUnicode(value), 0);

            case AsfDataType.Word when value.Length >= 2:
                return new(name, type, value, null, BinaryPrimitives.ReadUInt16LittleEndian(value));

            // A Bool is read as four bytes, so it shares the DWord width check; a shorter payload
            // falls to the default and leaves the number at zero.
            case AsfDataType.Bool or AsfDataType.DWord when value.Length >= 4:
                return new(name, type, value, null, BinaryPrimitives.ReadUInt32LittleEndian(value));

            case AsfDataType.QWord when value.Length >= 8:
                return new(name, type, value, null, BinaryPrimitives.ReadInt64LittleEndian(value));

            // Only an exact 16-byte payload is rendered as a GUID; any other length leaves the
            // text null, so ToString returns null for it.
            case AsfDataType.Guid when value.Length == 16:
                return new(name, type, value, new Guid(value).ToString("B").ToUpperInvariant(), 0);

            default:
                return new(name, type, value, null, 0);
        }
    }

    /// <summary>
    /// Decodes a Unicode payload, cutting at the first embedded NUL.
    /// </summary>
    public static string ReadUnicode(ReadOnlySpan<byte> data)
    {
        string text = Encoding.Unicode.GetString(data);
        // The stored trailing NUL is removed by this cut, so text from FromText reads back without
        // it.
        int    cut  = text.IndexOf('\0');

        // A payload of "AB", NUL, "C" reads back as "AB", so anything after the first NUL is
        // dropped.
        return cut < 0 ? text : text.Substring(0, cut);
    }

    /// <summary>Encodes <paramref name="text"/> the way Unicode attributes are stored — UTF-16 with a single trailing NUL. A null text becomes an empty string.</summary>
    public static byte[] RenderUnicode(string text)
    {
        byte[] body   = Encoding.Unicode.GetBytes(text ?? string.Empty);
        // The two extra bytes are the UTF-16 terminator; "Hi" becomes six bytes, four of text and
        // two of NUL.
        byte[] output = new byte[body.Length + 2];
        int    offset = 0;

        body.CopyTo(output, offset);
        offset += body.Length;

        output[offset++] = 0;
        output[offset  ] = 0;

        return output;
    }
#endregion

#region Value Extraction
    /// <summary>Returns the value as a string. For numeric values this is the decimal representation of the stored number.</summary>
    public override string ToString()
    {
        switch (Type)
        {
            case AsfDataType.Unicode:
            case AsfDataType.Guid:
                return _text;

            case AsfDataType.Bytes:
                // Raw bytes are decoded as UTF-16, and an odd trailing byte cannot form a full
                // character.
                return Encoding.Unicode.GetString(Value);

            default:
                return _number.ToString();
        }
    }

    /// <summary>Returns the numeric value as an unsigned 16-bit integer. Parses the stored Unicode text for <see cref="AsfDataType.Unicode"/> descriptors, otherwise truncates the stored number.</summary>
    public ushort ToWord()
    {
        // Numeric text such as "7" parses to 7; text that fails to parse falls back to the number,
        // which is always zero for Unicode descriptors.
        if (Type == AsfDataType.Unicode && ushort.TryParse(_text, out ushort parsed))
        {
            return parsed;
        }

        return (ushort)_number;
    }

    /// <summary>Returns whether the stored number is non-zero.</summary>
    public bool ToBool()
    {
        return _number != 0;
    }
#endregion
}
