/*
 * Reads Windows Media metadata through the Windows Media Format SDK editor, and writes string and
 * picture attributes back through IWMHeaderInfo3. GetAttributesFromFile opens a file and
 * enumerates every attribute with a two-call size-then-fetch pattern. It converts each raw byte
 * buffer into a WmaAttribute according to its data type, then derives codec name, sample rate and
 * channel count from the codec description. Binary WM/Picture buffers hold embedded pointers,
 * which tryGetBufferOffset and readBufferString turn into offsets within the fetched buffer. The
 * lookup helpers search the returned list by name, while the write methods work on an
 * IWMHeaderInfo3 supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using WMFSDKWrapper;

namespace ZalreLia.AudioFormats.Wma
{
    /// <summary>
    ///     Singleton-type static class that contains helper methods for getting the attributes and extracting them in a nicer
    ///     format.
    /// </summary>
    public static class WmaHelpers
    {
        #region GetData Methods

        /// <summary>
        ///     Returns a WmaFileData struct that provides the basic format information on a given audio file.
        /// </summary>
        private static WmaFileData getFormatData(IWMHeaderInfo3 headerInfo3)
        {
            // Fields not set below keep their default values, such as SampleRate when the rate is
            // not one of the listed ones.
            WmaFileData wmaFileData;

            wmaFileData = new WmaFileData();

            string name = null;
            UInt16 nameLen = 0;
            string desc = null;
            UInt16 descLen = 0;
            WMT_CODEC_INFO_TYPE codecInfoType = default(WMT_CODEC_INFO_TYPE);
            UInt16 infoLen = 0;
            byte[] info = null;

            // The first call passes null buffers so the SDK reports the lengths of codec 0's name,
            // description and info; the buffers are then sized from those counts and the same call
            // is repeated to fill them.
            headerInfo3.GetCodecInfo(0, ref nameLen, name,
                ref descLen, desc, ref codecInfoType,
                ref infoLen, info);

            // The strings start out full of null characters, which is why the results are trimmed
            // of trailing '\0' and spaces below.
            name = new string('\0', nameLen);
            desc = new string('\0', descLen);
            info = new byte[infoLen];

            headerInfo3.GetCodecInfo(0, ref nameLen, name,
                ref descLen, desc, ref codecInfoType,
                ref infoLen, info);

            //le asign al struct el tipo de datos del codec que se usó para codificar el archivo
            wmaFileData.CodecInfoType = codecInfoType;

            //le asignamos el nombre del codec que se usó para codificar el archivo
            wmaFileData.CodecName = name.TrimEnd(new[] {'\0', ' '});

            //hay que obtener la descripción que se le dio al codec, la cual contiene
            //la frecuencia de muestreo en uso y la cantidad de canales. Ojo: la
            //frecuencia de muestreo y la cantidad de canales pueden cambiar de una pista
            //a otra del archivo (p.ej el disco del archivo contiene pistas codificadas a
            //22kHz y 44kHz dentro del mismo archivo).
            string temp = desc.TrimEnd(new[] {'\0', ' '}).ToLower();
            // Only the text after the first comma is kept, which drops the leading bitrate; with
            // no comma IndexOf returns -1 and Substring(0) keeps the whole text. Example: "22
            // kbps, 44 kHz, stereo 2 pass CBR" becomes " 44 khz, stereo 2 pass cbr".
            int commaPos = temp.IndexOf(',');
            temp = temp.Substring(commaPos + 1);

            // 22 kbps, 44 kHz, stereo 2 pass CBR
            commaPos = temp.IndexOf("khz");
            // Continuing the example, "khz" is found at index 4, so strHz is " 44 "; int.TryParse
            // accepts the surrounding spaces and yields 44.
            if (commaPos != -1)
            {
                //con esto obtenemos la frecuencia de muestreo
                var strHz = temp.Substring(0, commaPos);

                int intHz;
                if (int.TryParse(strHz, out intHz))
                {
                    // Each whole kilohertz figure is mapped to its standard rate, for instance 44
                    // to 44100 and 22 to 22050; any other number, or text that does not parse,
                    // leaves SampleRate unset.
                    switch (intHz)
                    {
                        case 8:
                            wmaFileData.SampleRate = 8000;
                            break;
                        case 11:
                            wmaFileData.SampleRate = 11025;
                            break;
                        case 12:
                            wmaFileData.SampleRate = 12000;
                            break;
                        case 16:
                            wmaFileData.SampleRate = 16000;
                            break;
                        case 22:
                            wmaFileData.SampleRate = 22050;
                            break;
                        case 24:
                            wmaFileData.SampleRate = 24000;
                            break;
                        case 32:
                            wmaFileData.SampleRate = 32000;
                            break;
                        case 44:
                            wmaFileData.SampleRate = 44100;
                            break;
                        case 48:
                            wmaFileData.SampleRate = 48000;
                            break;
                    }
                }
            }

            //con esto obtenemos la cantidad de canales
            if (temp.IndexOf("stereo", StringComparison.Ordinal) != -1)
                wmaFileData.Channels = 2;
            else
            {
                // Any description without "stereo", including an empty one, is treated as mono.
                wmaFileData.Channels = 1;
            }
            return wmaFileData;
        }

        /// <summary>
        ///     From a Windows Media File, get the Attributes list and asign it to a AttributesList class,
        ///     then return the list and a bool indicating if everything was succesful or not.
        /// </summary>
        public static List<WmaAttribute> GetAttributesFromFile(string filename, out bool openedOk,
            out WmaFileData fileData, bool readPictures = true)
        {
            // The list stays empty when the file cannot be opened; openedOk reports whether Open
            // succeeded, and fileData is then a default WmaFileData. Passing false for
            // readPictures skips decoding WM/Picture buffers and leaves their Picture unset.
            var list = new List<WmaAttribute>();
            IWMMetadataEditor editor;

            bool functionResult = true;

            WMFSDKFunctions.WMCreateEditor(out editor);

            // Any exception from Open is swallowed and only recorded in functionResult, so a
            // missing or unreadable file gives an empty result rather than an exception.
            try
            {
                editor.Open(filename);
            }
            catch (Exception)
            {
                functionResult = false;
            }

            if (functionResult)
            {
                // The editor is cast to IWMHeaderInfo3 to reach the extended attribute methods;
                // stream number 0xFFFF asks for the attributes of all streams at once.
                var headerInfo3 = (IWMHeaderInfo3) editor;

                UInt16 attributeCount = 0;
                headerInfo3.GetAttributeCountEx(0xFFFF, ref attributeCount);

                for (UInt16 i = 0; i < attributeCount; i++)
                {
                    UInt16 nameLen = 0, dataLen = 0;
                    UInt32 valueLen = 0;
                    WMT_ATTR_DATATYPE type = default(WMT_ATTR_DATATYPE);
                    string name = null;
                    byte[] value = null;
                    // The first call has null name and value buffers and only learns nameLen and
                    // valueLen; the buffers are sized from them and the same index is fetched
                    // again.
                    headerInfo3.GetAttributeByIndexEx(0xFFFF, i, name,
                        ref nameLen, ref type, ref dataLen,
                        value, ref valueLen);

                    name = new string('\0', nameLen);
                    value = new byte[valueLen];
                    long valueAddress;
                    // The value array is pinned while its address is captured. valueAddress is
                    // later used only as a number: pointers stored inside a picture buffer are
                    // subtracted from it to find offsets into value.
                    GCHandle valueHandle = GCHandle.Alloc(value, GCHandleType.Pinned);
                    try
                    {
                        valueAddress = valueHandle.AddrOfPinnedObject().ToInt64();
                        headerInfo3.GetAttributeByIndexEx(0xFFFF, i, name,
                            ref nameLen, ref type, ref dataLen,
                            value, ref valueLen);
                    }
                    finally
                    {
                        valueHandle.Free();
                    }

                    var wmaAttrib = new WmaAttribute {AttributeName = name.TrimEnd(new[] {'\0', ' '}), AttributeType = type};

                    string strValue = string.Empty;

                    switch (type)
                    {
                        case WMT_ATTR_DATATYPE.WMT_TYPE_STRING:
                        {
                            // An empty string value is stored as a fixed placeholder text rather
                            // than an empty string.
                            if (valueLen == 0)
                            {
                                strValue = "***** NULL *****";
                            }
                            else
                            {
                                // When the first two bytes are 0xFE then 0xFF, the result starts
                                // with a label naming the byte order, and the decoded characters
                                // follow it.
                                if ((254 == Convert.ToInt16(value[0])) && (255 == Convert.ToInt16(value[1])))
                                {
                                    strValue = "UTF-16LE BOM";
                                    if (valueLen >= 4)
                                    {
                                        // Each pair of bytes is read as one little-endian char.
                                        // The loop stops two bytes before the end so the closing
                                        // null character is not appended; for example, an 8-byte
                                        // value yields the characters at offsets 0, 2 and 4.
                                        for (int x = 0; x < value.Length - 2; x += 2)
                                        {
                                            strValue += (Convert.ToString(BitConverter.ToChar(value, x)));
                                        }
                                    }
                                }
                                else
                                    if ((255 == Convert.ToInt16(value[0])) && (254 == Convert.ToInt16(value[1])))
                                    {
                                        // The reverse pair, 0xFF then 0xFE, gets its own label and
                                        // is decoded with the same loop.
                                        strValue = "UTF-16BE BOM";
                                        if (valueLen >= 4)
                                        {
                                            for (int x = 0; x < value.Length - 2; x += 2)
                                            {
                                                strValue += (Convert.ToString(BitConverter.ToChar(value, x)));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without either byte pair the buffer is decoded directly,
                                        // with no label.
                                        strValue = "";
                                        if (valueLen >= 2)
                                        {
                                            for (int x = 0; x < value.Length - 2; x += 2)
                                            {
                                                strValue += Convert.ToString(BitConverter.ToChar(value, x));
                                            }
                                        }
                                    }
                            }
                            wmaAttrib.StringContent = strValue;
                            break;
                        }

                        case WMT_ATTR_DATATYPE.WMT_TYPE_BOOL:
                        {
                            // Only the first byte of the value is examined; any nonzero byte gives
                            // true.
                            wmaAttrib.BoolContent = BitConverter.ToBoolean(value, 0);
                            break;
                        }

                        case WMT_ATTR_DATATYPE.WMT_TYPE_DWORD:
                        {
                            UInt32 intValue = BitConverter.ToUInt32(value, 0);
                            // Unless the project enables overflow checking, a stored value above
                            // int.MaxValue wraps to a negative number, for instance 0xFFFFFFFF
                            // becomes -1.
                            wmaAttrib.IntContent = (int) intValue;
                            break;
                        }

                        case WMT_ATTR_DATATYPE.WMT_TYPE_QWORD:
                        {
                            UInt64 longValue = BitConverter.ToUInt64(value, 0);

                            wmaAttrib.QWordContent = longValue;
                            break;
                        }

                        case WMT_ATTR_DATATYPE.WMT_TYPE_BINARY:
                        {
                            // 17 bytes is the smallest buffer that holds the fixed header read
                            // below. It consists of a 4-byte MIME pointer, a 1-byte picture type,
                            // a 4-byte description pointer, a 4-byte data size and a 4-byte data
                            // pointer.
                            if (readPictures && string.Equals(wmaAttrib.AttributeName, "WM/Picture") && value.Length >= 17)
                            {
                                UInt32 mimestr;

                                var ms = new MemoryStream(value);
                                var br = new BinaryReader(ms);

                                wmaAttrib.Picture = new WmaPicture();

                                //0-3 pointer to MIME type null terminated unicode string
                                mimestr = br.ReadUInt32();
                                // A zero or out-of-buffer MIME pointer gives a null MIMEType
                                // instead of an exception.
                                wmaAttrib.Picture.MIMEType = readBufferString(value, valueAddress, mimestr);
                                //4 byte for picture type
                                wmaAttrib.Picture.PictureType = br.ReadByte();
                                //5-8 Pointer to null terminated description string
                                uint descstr = br.ReadUInt32();
                                wmaAttrib.Picture.Description = readBufferString(value, valueAddress, descstr);
                                //+0 4 bytes with the byte count of data
                                wmaAttrib.Picture.DataSize = br.ReadUInt32();
                                //+4 bytes left: pointer to data,
                                uint pdata = br.ReadUInt32();

                                uint length = wmaAttrib.Picture.DataSize;
                                int dataOffset;
                                // Picture bytes are copied only when the data pointer and DataSize
                                // fall entirely inside value. Otherwise PictureData is an empty
                                // array, so callers can read its Length without a null check.
                                if (tryGetBufferOffset(valueAddress, value.Length, pdata, length, out dataOffset))
                                {
                                    wmaAttrib.Picture.PictureData = new byte[length];
                                    Buffer.BlockCopy(value, dataOffset, wmaAttrib.Picture.PictureData, 0, (int) length);
                                }
                                else
                                {
                                    wmaAttrib.Picture.PictureData = new byte[0];
                                }

                                br.Close();
                                ms.Close();
                            }
                            else if (string.Equals(wmaAttrib.AttributeName, "WM/Text"))
                            {
                                //Diferentes a "WM/Picture"
                            }
                            break;
                        }
                    }
                    // Every attribute is added whatever its type. Types with no case above, and
                    // binary values that are not decoded (WM/Text included), carry only their name
                    // and type.
                    list.Add(wmaAttrib);
                }

                // Format data is read before the editor is closed, since it queries the same
                // header interface.
                fileData = getFormatData(headerInfo3);
            }
            else
            {
                fileData = new WmaFileData();
            }

            // Close is called whether or not Open succeeded.
            editor.Close();

            openedOk = functionResult;
            return list;
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Converts an absolute pointer into an index within a buffer that starts at bufferAddress.
        /// It succeeds only when the pointer lies inside the buffer and size bytes fit after it.
        /// For example, with the buffer at 0x1000 and length 100, a pointer of 0x1010 with size 20
        /// gives offset 16, while size 90 fails because only 84 bytes remain. A size of 0 lets the
        /// pointer equal the end address.
        /// </summary>
        private static bool tryGetBufferOffset(long bufferAddress, int bufferLength, uint pointer, long size, out int offset)
        {
            offset = 0;
            long delta = pointer - bufferAddress;
            if (delta < 0 || delta > bufferLength || size > bufferLength - delta)
                return false;
            offset = (int) delta;
            return true;
        }

        /// <summary>
        /// Reads a null-terminated UTF-16 string that a pointer locates within buffer. A zero
        /// pointer, or one outside the buffer, gives null. The scan advances two bytes at a time
        /// until it meets a 0x00 0x00 pair or runs out of bytes, and the terminator is not
        /// included.
        /// </summary>
        private static string readBufferString(byte[] buffer, long bufferAddress, uint pointer)
        {
            int offset;
            if (pointer == 0 || !tryGetBufferOffset(bufferAddress, buffer.Length, pointer, 0, out offset))
                return null;
            int end = offset;
            while (end + 1 < buffer.Length && (buffer[end] != 0 || buffer[end + 1] != 0))
                end += 2;
            return Encoding.Unicode.GetString(buffer, offset, end - offset);
        }

        /// <summary>
        /// Each lookup takes the first attribute whose name matches exactly and case-sensitively. A
        /// missing name returns String.Empty here, and false, -1 or 0 in the methods below, so a
        /// returned -1 or 0 may also be a stored value.
        /// </summary>
        public static string StringValue(List<WmaAttribute> list, string name)
        {
            var wmaAttribute = list.FirstOrDefault(k => k.AttributeName == name);
            return wmaAttribute != null ? wmaAttribute.StringContent : String.Empty;
        }

        public static bool BooleanValue(List<WmaAttribute> list, string name)
        {
            var wmaAttribute = list.FirstOrDefault(k => k.AttributeName == name);
            return (wmaAttribute != null) && wmaAttribute.BoolContent;
        }

        public static int IntegerValue(List<WmaAttribute> list, string name)
        {
            var wmaAttribute = list.FirstOrDefault(k => k.AttributeName == name);
            return wmaAttribute != null ? wmaAttribute.IntContent : -1;
        }

        public static ulong QWordValue(List<WmaAttribute> list, string name)
        {
            var wmaAttribute = list.FirstOrDefault(k => k.AttributeName == name);
            return wmaAttribute != null ? wmaAttribute.QWordContent : 0;
        }

        #endregion

        #region Attédec Methods

        /// <summary>
        /// Removes every attribute of the given name across all streams, using the same
        /// count-then-fill pattern to fetch their indices. Each index is reduced by the number of
        /// deletions already made, because deleting an attribute moves later ones down one place.
        /// For example, indices 3 and 7 delete index 3 and then index 6, which relies on ascending
        /// order. A failed deletion is printed to the console and does not count toward the shift.
        /// </summary>
        public static void DeleteAllAttributes(string attributeName, IWMHeaderInfo3 headerInfo3)
        {
            ushort wIndexType = 0, cIndices = 0;
            ushort[] pwIndices = null;

            headerInfo3.GetAttributeIndices(0xFFFF,
                attributeName,
                ref wIndexType,
                pwIndices,
                ref cIndices);

            pwIndices = new ushort[cIndices];
            headerInfo3.GetAttributeIndices(0xFFFF,
                attributeName,
                ref wIndexType,
                pwIndices,
                ref cIndices);

            ushort wAttribIndex = 0, offset = 0;

            for (int i = 0; i < cIndices; i++)
            {
                wAttribIndex = pwIndices[i];
                wAttribIndex -= offset;

                try
                {
                    headerInfo3.DeleteAttribute(0xFFFF, wAttribIndex);
                    offset++;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns false for four attribute names that the write methods refuse to set; every other
        /// name returns true.
        /// </summary>
        public static bool ValidWriteFrame(string key)
        {
            return key != "Signature_Name" && key != "DeviceConformanceTemplate" && key != "WMFSDKVersion" &&
                   key != "WMFSDKNeeded";
        }

        /// <summary>
        ///     Set a Windows Media attribute.
        /// </summary>
        public static void SetWmaAttribute(WmaAttribute attribute, IWMHeaderInfo3 headerInfo3)
        {
            // Attributes are written to stream 0, unlike reads, which use 0xFFFF.
            UInt16 streamNumber = 0;

            if (ValidWriteFrame(attribute.AttributeName))
            {
                UInt16 wIndexType = 0;
                UInt16[] pwIndices = null;
                UInt16 cIndices = 0;

                string attribName = attribute.AttributeName;

                // This uses the same count-then-fill pattern, and the wIndexType it returns is
                // passed on to AddAttribute.
                headerInfo3.GetAttributeIndices(streamNumber,
                    attribName,
                    ref wIndexType,
                    pwIndices,
                    ref cIndices);

                pwIndices = new UInt16[cIndices];

                headerInfo3.GetAttributeIndices(streamNumber,
                    attribName,
                    ref wIndexType,
                    pwIndices,
                    ref cIndices);

                ushort wAttribIndexBis = 0;
                IntPtr pValue = IntPtr.Zero;
                uint dwLength = 0;

                // Only string attributes are written. For every other type dwLength stays 0 and
                // nothing is added, which also happens when StringContent is null.
                switch (attribute.AttributeType)
                {
                    case WMT_ATTR_DATATYPE.WMT_TYPE_STRING:
                    {
                        string value = attribute.StringContent;
                        if ( value != null )
                        {
                            pValue = Marshal.StringToCoTaskMemUni(value);
                            // The length counts bytes including the terminating null, two per
                            // UTF-16 char plus two, so "Rock" gives 10.
                            dwLength = (UInt32) ((value.Length*2) + 2);
                        }
                        break;
                    }
                    default:
                    {
                        dwLength = 0;
                        pValue = IntPtr.Zero;
                        break;
                    }
                }

                // AddAttribute errors are printed rather than thrown, and the unmanaged copy of
                // the string is freed in finally whether or not the call succeeds.
                if (dwLength != 0)
                {
                    try
                    {
                        headerInfo3.AddAttribute(streamNumber,
                            attribName,
                            ref wAttribIndexBis,
                            attribute.AttributeType,
                            wIndexType,
                            pValue,
                            dwLength);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                    finally
                    {
                        Marshal.FreeCoTaskMem(pValue);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a WM/Picture attribute to stream 0 from a WmaPicture. MIMEType, Description and
        /// PictureData are each copied into COM task memory, and their addresses are placed in a
        /// WMPicture struct. That struct is then marshalled into another block, whose address and
        /// size go to AddAttribute. PictureData must not be null, since its Length is read before
        /// the try block.
        /// </summary>
        public static void SetWmaPicture(WmaPicture pic, IWMHeaderInfo3 headerInfo3)
        {
            UInt16 wAttribIndex = 0;

            ushort stream = 0;
            string attribName = "WM/Picture";
            var type = WMT_ATTR_DATATYPE.WMT_TYPE_BINARY;
            ushort length = 0;

            string mimeType = pic.MIMEType;

            string description;
            // A null description is replaced by an empty string, so the struct points to an empty
            // string rather than holding a zero pointer.
            if ( pic.Description != null )
            {
                description = pic.Description;
            }
            else
            {
                description = string.Empty;
            }

            var wmp = new WMPicture();

            IntPtr pmime = Marshal.StringToCoTaskMemUni(mimeType);
            IntPtr pTemp = Marshal.StringToCoTaskMemUni(description);

            wmp.pwszMIMEType = pmime;
            wmp.pwszDescription = pTemp;
            wmp.bPictureType = (byte) pic.PictureType;
            byte[] pictureData = pic.PictureData;
            wmp.dwDataLen = pictureData.Length;
            wmp.pbData = Marshal.AllocCoTaskMem(wmp.dwDataLen);
            Marshal.Copy(pictureData, 0, wmp.pbData, wmp.dwDataLen);

            IntPtr pValue = Marshal.AllocCoTaskMem(Marshal.SizeOf(wmp));
            // fDeleteOld is false because pValue is freshly allocated and holds no earlier
            // structure.
            Marshal.StructureToPtr(wmp, pValue, false);


            try
            {
                uint hr = headerInfo3.AddAttribute(
                    stream, attribName, ref wAttribIndex, type, length, pValue,
                    (UInt16) Marshal.SizeOf(wmp));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                // All four unmanaged blocks are released after AddAttribute returns or throws, so
                // none outlives this call.
                Marshal.FreeCoTaskMem(pmime);
                Marshal.FreeCoTaskMem(pTemp);
                Marshal.FreeCoTaskMem(wmp.pbData);
                Marshal.FreeCoTaskMem(pValue);
            }
        }

        #endregion
    }
}
