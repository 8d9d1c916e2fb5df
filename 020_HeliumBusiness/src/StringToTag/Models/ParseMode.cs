namespace Helium.Business.StringToTag.Models
{
    /// <summary>
    /// Decides how much of the input is parsed and whether the extension is stripped.
    /// </summary>
    public enum ParseMode
    {
        Normal,     // filename only
        FullPath,   // full directory + filename
        Custom      // no file/dir extensions, full file name
    }
}
