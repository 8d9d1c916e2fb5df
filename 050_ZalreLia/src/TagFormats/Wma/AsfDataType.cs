namespace ZalreLia.TagFormats.Wma;

/// <summary>
/// Value types of ASF metadata descriptors, with the numbers they carry on disk.
/// </summary>
public enum AsfDataType : ushort
{
    Unicode = 0,
    Bytes = 1,
    Bool = 2,
    DWord = 3,
    QWord = 4,
    Word = 5,
    Guid = 6
}
