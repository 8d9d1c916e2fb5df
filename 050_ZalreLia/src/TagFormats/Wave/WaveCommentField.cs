/*
 * Reads and writes one metadata entry of a WAVE tag list: a four-byte key, a little-endian 32-bit
 * size, then UTF-8 text followed by a zero terminator and, when needed, a pad byte. The pad makes
 * the text-plus-terminator length even. LoadFromStream fills Key and Content and sets Error on a
 * bad size. SaveToStream and getFrameSize both use isTwoByteField to decide on the pad byte.
 * IsCopyNeeded picks which entries are carried over from one tag to another.
 */
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace ZalreLia.TagFormats.Wave
{
	public class WaveCommentField : BaseTagField
	{
		bool IsKnownField
		{
			get
			{
				List<string> knownFields = new List<string>() { "INAM", "IPRD", "TRKN", "IART", "ICMS", "ICMT", "IGNR", "ICRD", "ISTD", "ICOP", "ICMS", "ISRC", "CATN",
				"IMED", "ITCH", "ISFT", "IMUS", "IWRI", "COND", "BAOR", "PAOS", "IRTD", "SUBT", "ALSU", "FTAR", "DISC", "IBPM", "IRTD", "MOOD", "SITU", "PREF", "TMPO", 
					"RELT", "ICRD", "ALBS",  "ARTS", "TITS", "BIOG", "COND", "IMUS", "ITCH", "OWNE", "IAAR", "SBTR", "LYRI", "IWRI", "ORFN", "ORTI", "ORAR", "WART",
					"WAFL", "ILNG", "OLYR", "PAOS", "TDTG", "QUAL", "ORGY", "ALBI", "IMED", "ISFT", "WCOM", "CGDE", "OWNE", "IPRO", "WPUB", "WRST", "TIPL", "TMCL", "CATN", "ISRC"};
				// The comparison is case-sensitive, and custom keys such as HCF1 are not in the
				// list, so they count as unknown.
				if (knownFields.IndexOf(Key) != -1)
					return true;
				return false;
			}
		}

		public bool IsCopyNeeded
		{
		  	// SBTR is in the known list but is still copied; any other key is copied only when it
		  	// is unknown.
		  	get { return (Key == "SBTR" || !IsKnownField); }
		}
		
		private int frameSize;

		public bool Error { get; set; }

		public string Content { get; set; }

		public override void LoadFromStream(Stream stream, bool unsynchroization = false)
		{
					
			byte[] frameId = new byte[4];
			using(BinaryReader binaryReader = new BinaryReader(stream, Encoding.UTF8, true))
			{
				stream.Read(frameId, 0, frameId.Length);

				frameSize = binaryReader.ReadInt32();
				Key = System.Text.Encoding.UTF8.GetString(frameId);
				// A negative size, or one larger than the bytes left, marks the field as failed
				// with empty content; the stream is left just after the eight-byte header.
				if (frameSize < 0 || frameSize > stream.Length - stream.Position)
				{
					Error = true;
					Content = string.Empty;
					return;
				}
				try
				{
					string data = ImTagHelpers.GetFixedSizeStringUtf8(stream, frameSize);
					// Zeros and spaces are stripped from both ends; the pad byte after the text is
					// not consumed here.
					Content = data.Trim('\0', ' ');
					Error = false;
				}
				catch(System.OutOfMemoryException)
				{
					Error = true;
					Content = string.Empty;

				}
			}
		}

		public override  void SaveToStream(Stream stream)
		{
			byte[] key = System.Text.Encoding.ASCII.GetBytes(this.Key);
			stream.Write(key, 0, key.Length);
			using(BinaryWriter binaryWriter = new BinaryWriter(stream, Encoding.UTF8, true))
			{
				// The size counts the UTF-8 bytes and the terminator but not the padding byte.
				int size = System.Text.Encoding.UTF8.GetByteCount(this.Content) + 1;
				binaryWriter.Write(size);
			}
			key = System.Text.Encoding.UTF8.GetBytes(this.Content);
			stream.Write(key, 0, key.Length);
			if (isTwoByteField())
				{
					// write the null terminator, and an extra byte for two byte boundry
					stream.WriteByte(0);
					stream.WriteByte(0);
				}
			else
				{
					// just write the null terminator
					stream.WriteByte(0);
				}
	}
		protected override bool getExists()
		{
			return !string.IsNullOrEmpty(this.Content);
		}
		protected override long getFrameSize()
		{
			// Example: key "IART" with content "Bach" (4 bytes) gives 4 + 4 + 4 + 1 = 13, plus 1
			// pad because 4 is even, for 14.
			int size = this.Key.Length + 4 + System.Text.Encoding.UTF8.GetByteCount(this.Content) + 1;
			if (isTwoByteField())
			{
				size = size + 1;
			}
			return size;
		}

		private bool isTwoByteField()
		{
            // Returns true when the UTF-8 byte count is even, because the terminator then leaves
            // the body odd and a pad byte is needed.
            bool returnVal = ((System.Text.Encoding.UTF8.GetByteCount(Content) & 1) == 1);
			return !returnVal;
		}

	}
}
