/*
 * Holds one embedded picture: MIME type, picture type code, description and raw bytes.
 * LoadFromFile fills the bytes and guesses the MIME type from the file extension. SaveToFile and
 * SaveToStream write the bytes back out. Filename builds a display name from the description, type
 * and extension.
 */
using ZalreLia.Abstractions.Helpers;

namespace ZalreLia.Abstractions.Types;

public class ImPictureFrame
{
    public string MIMEType { get; set; }
    public ImPictureTypes PictureType { get; set; }
    public string Description { get; set; }
    public byte[] Data { get; set; }
    public string LocalFile { get; set; }

    /// <summary>
    /// loads self's image from a file
    /// </summary>
    /// <param name="filename"></param>
    /// <param name="pictureType"></param>
    /// <param name="description"></param>
    public void LoadFromFile(string filename, ImPictureTypes pictureType, string description)
    {
        Description = description;
        PictureType = pictureType;
        using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            Data = new byte[fs.Length];
            // Reads the whole file into Data in one call.
            fs.ReadExactly(Data, 0, (int)fs.Length);
        }
        var extension = Path.GetExtension(filename).ToLowerInvariant();
        // An extension other than .jpeg, .jpg or .png leaves MIMEType at its previous value.
        MIMEType = extension switch
        {
            ".jpeg" => "image/jpeg",
            ".jpg" => "image/jpg",
            ".png" => "image/png",
            _ => MIMEType
        };
    }

    public string SaveToFile(string name = "")
    {
        try
        {
            //if name is blank, save file with guid name with proper extension in a temp folder
            if (string.IsNullOrEmpty(name))
            {
                // A blank name becomes a temp-folder path with an "h12_" prefix, a new GUID and
                // the extension TagHelpers gives for MIMEType.
                name = Path.GetTempPath() + "h12_" + Guid.NewGuid() + "." + TagHelpers.GetFileExtensionForPicture(MIMEType);
            }
            // FileMode.Create overwrites any existing file at that path.
            using (FileStream fs = new FileStream(name, FileMode.Create))
            {
                SaveToStream(fs);
                // The name is returned only after the bytes are written; any exception, such as a
                // null Data or an unwritable path, falls through to an empty string.
                return name;
            }
        }
        catch (Exception)
        {
            // ignored
        }
        return string.Empty;
    }

    public void SaveToStream(Stream stream)
    {
        // Writes all of Data and leaves the stream open; the caller owns it.
        stream.Write(Data, 0, Data.Length);
    }

    /// <summary>
    /// shortcut accessor for visual description of image
    /// </summary>
    public String VisualDescription
    {
        get
        {
            // Null or empty descriptions show as "No description".
            if (!string.IsNullOrEmpty(Description))
            {
                return Description;
            }
            return "No description";
        }
    }

    /// <summary>
    /// shortcut accessor for image description in image description format
    /// </summary>
    public string Filename
    {
        get
        {
            var imageExtenstion = TagHelpers.GetFileExtensionForPicture(MIMEType);
            string imageType = TagHelpers.PictureTypeDisplayName(PictureType);
            var imageDescription = VisualDescription;
            // Produces "description(type name).extension".
            return ReplaceIllegalCharacters($"{imageDescription}({imageType}).{imageExtenstion}");
        }
    }

    private static string ReplaceIllegalCharacters(string filename, char replaceChar = '_')
    {
        // Combines invalid file-name and path characters, so "AC/DC" becomes "AC_DC".
        var illegalChars = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
        foreach (var c in illegalChars)
        {
            filename = filename.Replace(c, replaceChar);
        }
        return filename;
    }
}
