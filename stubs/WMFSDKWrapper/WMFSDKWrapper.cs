// Stand-in for WMFSDKWrapper, the managed wrapper over the Windows Media Format SDK (COM), which no
// registry serves. Only the names the tag library uses are here. There is no Windows Media engine:
// WMCreateEditor always fails, and the callers' own error paths take over (WMA tags are read and
// written through TagLib# in WmaTagNet instead).
using System;
using System.Runtime.InteropServices;

namespace WMFSDKWrapper
{
    public enum WMT_ATTR_DATATYPE
    {
        WMT_TYPE_DWORD = 0,
        WMT_TYPE_STRING = 1,
        WMT_TYPE_BINARY = 2,
        WMT_TYPE_BOOL = 3,
        WMT_TYPE_QWORD = 4
    }

    public enum WMT_CODEC_INFO_TYPE
    {
        WMT_CODECINFO_AUDIO = 0
    }

    /// <summary>
    /// WM/Picture attribute value: pointers to the MIME type, description and data.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct WMPicture
    {
        public IntPtr pwszMIMEType;
        public byte bPictureType;
        public IntPtr pwszDescription;
        public int dwDataLen;
        public IntPtr pbData;
    }

    public interface IWMMetadataEditor
    {
        void Open(string filename);
        void Close();
        void Flush();
    }

    public interface IWMHeaderInfo3
    {
        void GetAttributeCountEx(ushort streamNumber, ref ushort attributes);

        void GetAttributeByIndexEx(ushort streamNumber, ushort index, string name, ref ushort nameLen,
            ref WMT_ATTR_DATATYPE type, ref ushort langIndex, byte[] value, ref uint dataLength);

        void GetAttributeIndices(ushort streamNumber, string name, ref ushort langIndex, ushort[] indices,
            ref ushort count);

        void DeleteAttribute(ushort streamNumber, ushort index);

        uint AddAttribute(ushort streamNumber, string name, ref ushort index, WMT_ATTR_DATATYPE type,
            ushort langIndex, IntPtr value, uint length);

        void GetCodecInfo(uint index, ref ushort nameLen, string name, ref ushort descriptionLen,
            string description, ref WMT_CODEC_INFO_TYPE codecType, ref ushort codecInfoCnt, byte[] codecInfo);
    }

    public static class WMFSDKFunctions
    {
        /// <summary>
        /// Always fails: the Windows Media Format runtime is not available.
        /// </summary>
        public static void WMCreateEditor(out IWMMetadataEditor editor)
        {
            editor = null;
            throw new PlatformNotSupportedException("The Windows Media Format SDK is not available.");
        }
    }
}
