/*
 * Holds one WMA header attribute, with its value in whichever content property AttributeType
 * selects, and turns that value into text.
 */
using WMFSDKWrapper;

namespace ZalreLia.AudioFormats.Wma
{
    /// <summary>
    /// One header attribute of a WMA file as read through the Windows Media Format SDK.
    /// </summary>
    public class WmaAttribute
    {
        public string AttributeName { get; set; }
        /// <summary>
        /// GetDataAsText reads only the content property that matches this type and ignores the
        /// others.
        /// </summary>
        public WMT_ATTR_DATATYPE AttributeType { get; set; }
        public string StringContent { get; set; }
        public bool BoolContent { get; set; }
        public int IntContent { get; set; }
        public ulong QWordContent { get; set; }
        public WmaPicture Picture { get; set; }

        /// <summary>
        /// The value as text, whatever its type.
        /// </summary>
        public string GetDataAsText
        {
            get
            {
                switch (AttributeType)
                {
                    case WMT_ATTR_DATATYPE.WMT_TYPE_STRING:
                        // A null string gives empty text rather than null.
                        return StringContent ?? string.Empty;
                    case WMT_ATTR_DATATYPE.WMT_TYPE_BOOL:
                        return BoolContent.ToString();
                    case WMT_ATTR_DATATYPE.WMT_TYPE_DWORD:
                        return IntContent.ToString();
                    case WMT_ATTR_DATATYPE.WMT_TYPE_QWORD:
                        return QWordContent.ToString();
                    default:
                        // Every other data type falls back to a picture summary, for example
                        // "image/png (2048 bytes)", or to empty text when no picture is set.
                        return Picture != null ? Picture.MIMEType + " (" + Picture.DataSize + " bytes)" : string.Empty;
                }
            }
        }
    }
}
