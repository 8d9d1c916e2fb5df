/*
 * Reads and writes one APEv2 text item, stored as a 32-bit value length, 32-bit flags, a
 * null-terminated key and then the value bytes. LoadFromStream stores the length and flags before
 * reading the key. IsPicture depends on both the key and the stored flags, and it decides whether
 * the value is read at all. getExists and IsCopyNeeded classify the item by its key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ZalreLia.TagFormats.APEv2
{
    public class APEv2TextFrame : BaseTextFrame
    {
        /// <summary>
        /// Value length in bytes as read from the stream. SaveToStream ignores it and recomputes
        /// the length from Content.
        /// </summary>
        private Int32 _tagLength;
        private UInt32 _tagFlags;

        protected override bool getExists()
        {
            // handle special exceptions
            if ((this.Key == APEv2TagFrameConstants.RELEASE_TYPE)
                    || (this.Key == APEv2TagFrameConstants.QUALITY)
                    || (this.Key == APEv2TagFrameConstants.OBSCURE)
                    || (this.Key == APEv2TagFrameConstants.BPM))
            {
                // For the four numeric keys a failed parse leaves result at 0, so content such as
                // abc or 0 counts as absent.
                Int32 result;
                Int32.TryParse(this.Content, out result);
                return (result > 0);
            }

            return !string.IsNullOrEmpty(this.Content);
        }

        public override void LoadFromStream(Stream stream, bool unsynchroization = false)
        {
            // Passing leaveOpen as true keeps the caller's stream usable after the reader is
            // disposed, which the value read below relies on.
            using (var reader = new BinaryReader(stream, Encoding.UTF8, true))
            {
                this._tagLength = reader.ReadInt32();
                // Above 1 MiB the item is blanked, and its flags, key and value are read past.
                if (this._tagLength > 1048576)
                {
                    this._tagFlags = (UInt32)reader.ReadInt32();
                    ImTagHelpers.GetNullTerminatedString(reader.BaseStream);
                    if (stream.CanSeek)
                        stream.Seek(this._tagLength, SeekOrigin.Current);
                    else
                        reader.ReadBytes(this._tagLength);
                    this.Content = String.Empty;
                    this.Key = String.Empty;
                    return;
                }
                this._tagFlags = (UInt32)reader.ReadInt32();
                this.Key = ImTagHelpers.GetNullTerminatedString(reader.BaseStream);
            }
            // For picture items the value bytes stay unread, and the stream is left positioned
            // just after the key.
            if (!this.IsPicture)
            {
                String content = ImTagHelpers.GetFixedSizeStringUtf8(stream, this._tagLength);
                this.SetContent(content);
            }
        }

        public Boolean IsCopyNeeded
        {
            get
            {
                List<String> defaultReplayGain = new List<string>
                {
                    "Debut Album",
                    APEv2TagFrameConstants.PUBLICATIONRIGHT,
                    APEv2TagFrameConstants.EAN_UPC,
                    APEv2TagFrameConstants.ISBN,
                    APEv2TagFrameConstants.SUBTRACKS
                };

                // IndexOf is a case-sensitive substring match, so REPLAYGAIN_TRACK_GAIN matches
                // but replaygain_track_gain does not.
                if ((this.Key.IndexOf("MP3GAIN") != -1) || (this.Key.IndexOf("REPLAYGAIN") != -1))
                    return true;

                if (defaultReplayGain.IndexOf(this.Key) != -1)
                    return true;

                return false;
            }
        }

        public override void SaveToStream(Stream stream)
        {
            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                // The length is the UTF-8 byte count, not Content.Length; for example, é is one
                // char but two bytes.
                Int32 byteLength = Encoding.UTF8.GetBytes(this.Content).Length;
                writer.Write(byteLength);
                // Flags are always written as zero, so a frame saved here reads back with
                // IsPicture false.
                byteLength = 0;
                writer.Write(byteLength);
                Byte[] bytes = Encoding.UTF8.GetBytes(this.Key);
                writer.Write(bytes, 0, bytes.Length);
                ImTagHelpers.WriteNullTermination(stream);
                bytes = Encoding.UTF8.GetBytes(this.Content);
                writer.Write(bytes, 0, bytes.Length);
            }
        }

        public Boolean IsPicture
        {
            get
            {
                return ImTagHelpers.IsPicture(this.Key) && (this._tagFlags != 0);
            }
        }
    }
}
