using System.IO;
using ZalreLia.TagFormats.ID3v2;

namespace ZalreLia.TagFormats
{
    public static class Id3V2ExtendedHeader
    {
        /// <summary>
        /// id3v2.3 introduced an extended header flag. Here we
        /// need to read the size of the header, so we can skip it
        /// when we read the first header, since the extended header size
        /// is designated by (totalSize-10)
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static int Decode(Stream stream)
        {
            // Reads ten bytes and returns the sync-safe size plus 10, so the result can be skipped
            // past directly.
            byte[] extendedHeaderBytes = new byte[10];
            stream.Read(extendedHeaderBytes, 0, 10);
            return Id3V2Helpers.GetSyncSafeInteger(extendedHeaderBytes) + 10;

            
        }
    }
}
