using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Helpers;
using ZalreLia.TagFormats;
using ZalreLia.TagFormats.Vorbis;
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace ZalreLia.AudioFormats.Opus
{
	public class OpusAudioFile : IAudioFile
	{
		private IIMTagSettings _iimTagSettings;

		private static readonly byte[] HeadMagic = "OpusHead"u8.ToArray();
		private static readonly byte[] TagsMagic = "OpusTags"u8.ToArray();

		public const string PICTURE_FIELD = "METADATA_BLOCK_PICTURE";
		public const int OPUS_SAMPLE_RATE = 48000;

		/// <summary>
		/// R128 gains use a reference level 5 dB lower than the ReplayGain reference level.
		/// </summary>
		private const double R128_TO_REPLAYGAIN_OFFSET = 5;

		/// <summary>
		/// Padding added to the comment header when it has to be rewritten.
		/// </summary>
		/// <remarks>
		/// Without padding every tag rewrite changes the file size and moves the audio pages.
		/// </remarks>
		private const int PADDING_SIZE = 1024;

		/// <summary>
		/// Largest padding accepted when the tag header is written in place.
		/// </summary>
		private const int MAX_IN_PLACE_PADDING = 65536;

		private const int MIN_HEAD_SIZE = 19;

		public OpusAudioFile(IIMTagSettings iimTagSettings)
		{
			_iimTagSettings = iimTagSettings;
			_preservedTrailingData = System.Array.Empty<byte>();
			Filename = string.Empty;
			CommentPayload = System.Array.Empty<byte>();
		}

		/// <summary>
		/// Container format name.
		/// </summary>
		public string Version => "Opus";

		public bool IsVbr => true;

		public byte Channels { get; private set; }
		public bool Exists { get; set; }
		public int BitsPerSample => 16;
		public long FileSize { get; private set; }
		public int Bitrate { get; private set; }
		public long Duration { get; private set; }
		public double DurationExact { get; private set; }

		/// <summary>
		/// Opus always uses a 48kHz time base, regardless of the input rate.
		/// </summary>
		public int SampleRate => OPUS_SAMPLE_RATE;
		public string ProfileName => "Opus";

		/// <summary>
		/// Timestamp of the last modification when <see cref="LoadFromStream"/> was run.
		/// </summary>
		public long Filetime { get; private set; }

		public string Filetype => "Opus";
		public string Filename { get; private set; }
		public bool IsValid => Exists;

		#region Opus specific Properties

		/// <summary>
		/// Version of the Opus encapsulation.
		/// The major version must be zero.
		/// </summary>
		public byte OpusVersion { get; private set; }

		/// <summary>
		/// Number of samples that must be decoded and discarded at the start of the stream.
		/// </summary>
		public int PreSkip { get; private set; }

		/// <summary>
		/// Sample rate of the original input.
		/// Opus itself always runs at 48kHz.
		/// </summary>
		public int InputSampleRate { get; private set; }

		/// <summary>
		/// Gain of the decoded output, as Q7.8 dB.
		/// </summary>
		public short OutputGain { get; private set; }

		/// <summary>
		/// Mapping family, 0 means mono or stereo without a channel mapping table.
		/// </summary>
		public byte ChannelMappingFamily { get; private set; }

		/// <summary>
		/// Serial of the logical Ogg stream.
		/// </summary>
		public uint SerialNumber { get; private set; }

		/// <summary>
		/// Position of the first audio page, right after the tag header.
		/// </summary>
		public long AudioDataOffset { get; private set; }

		/// <summary>
		/// Number of pages the tag header spans.
		/// </summary>
		public int TagPageCount { get; private set; }

		/// <summary>
		/// Position of the first page of the tag header.
		/// </summary>
		public long TagPagesOffset { get; private set; }

		/// <summary>
		/// Whether the existing tag layout allows the tags to be written safely.
		/// </summary>
		public bool CanWriteTags { get; private set; }

		/// <summary>
		/// Reassembled vorbis comment payload, without the <see cref="TagsMagic"/>.
		/// </summary>
		public byte[] CommentPayload { get; private set; }

		/// <summary>
		/// Data behind the comments that is preserved as is.
		/// </summary>
		/// <remarks>
		/// RFC 7845 asks to keep such data when the lowest bit of its first byte is set.
		/// It has to stay inside the comment packet.
		/// </remarks>
		private byte[] _preservedTrailingData;

		#endregion Opus specific Properties

		/// <summary>
		/// Loads the audio properties and the tag header of an Ogg Opus stream.
		/// The duration is determined from the last granule position of the stream.
		/// </summary>
		public void LoadFromStream(Stream stream, string filename, int offset = 0)
		{
			Exists = false;
			Filename = filename;
			CommentPayload = System.Array.Empty<byte>();
			_preservedTrailingData = System.Array.Empty<byte>();

			Filetime = File.GetLastWriteTime(filename).ToFileTime();
			FileSize = stream.Length;

			stream.Position = offset;
			OggHeaderPackets? headers = OggPacketReader.ReadPackets(stream, 2);
			// The first packet must be a valid OpusHead; otherwise Exists stays false.
			if (headers == null || !TryParseHead(headers.Packets[0]))
			{
				return;
			}

			if (!StartsWith(headers.Packets[1], TagsMagic))
			{
				// OpusTags is required by RFC 7845, so it is not created here.
				return;
			}

			SerialNumber = headers.SerialNumber;
			AudioDataOffset = headers.EndOffset;

			// Page 0 holds OpusHead, so every other page read belongs to the tag header.
			TagPageCount = headers.Pages.Count - 1;
			TagPagesOffset = headers.Pages.Count > 1 ? headers.Pages[1].Offset : AudioDataOffset;

			// Rewriting keeps the audio pages, so only headers that end exactly at their
			// page boundary, without multiplexed pages or unfinished data, are safe to touch.
			CanWriteTags = !headers.IsMultiplexed && !headers.LastPageHasMoreData
				&& TagPageCount > 0 && headers.Pages[0].DataSize == headers.Packets[0].Length
				&& TagPagesOffset == headers.Pages[0].Offset + headers.Pages[0].TotalSize;

			// A negative comment length further down disables writing, while the payload is still
			// kept for reading.
			CommentPayload = headers.Packets[1][TagsMagic.Length..];
			int commentsLength = GetCommentsLength(CommentPayload);
			if (commentsLength < 0)
			{
				// A corrupt comment header must never be rewritten.
				CanWriteTags = false;
			}
			else if (commentsLength < CommentPayload.Length && (CommentPayload[commentsLength] & 1) == 1)
			{
				_preservedTrailingData = CommentPayload[commentsLength..];
			}

			// This scan reads to the end of the stream regardless of offset.
			long lastGranulePosition = OggPageHeader.FindLastGranulePosition(stream, SerialNumber);

			// pre_skip samples are discarded by the decoder, so they are subtracted from the granule position.
			long pcmLength = System.Math.Max(0, lastGranulePosition - PreSkip);
			DurationExact = (double)pcmLength / OPUS_SAMPLE_RATE;
			Duration = (long)DurationExact;
			// The bitrate counts every byte after the headers. For example, 1,200,000 bytes over
			// 60 s give 160 kbit/s.
			Bitrate = DurationExact > 0 ? (int)((FileSize - AudioDataOffset) * 8 / DurationExact / 1000) : 0;

			Exists = pcmLength > 0;
		}

		public void RecalculateBitrate(int id3V2Size, int apeSize, int id3V1Size)
		{
		}

		/// <summary>
		/// Converts an <c>R128_TRACK_GAIN</c> value to the ReplayGain convention.
		/// </summary>
		/// <remarks>
		/// The value is a Q7.8 dB gain; values outside the 16-bit range are rejected.
		/// </remarks>
		public static string R128GainToReplayGain(string r128Gain)
		{
			if (!int.TryParse(r128Gain, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value)
				|| value < short.MinValue || value > short.MaxValue)
			{
				return string.Empty;
			}

			// A Q7.8 value is divided by 256 to get dB. For example, -2560 gives -10 dB, which
			// becomes "-5.00 dB" after the +5 dB offset.
			return ((value / 256.0) + R128_TO_REPLAYGAIN_OFFSET).ToString("0.00", CultureInfo.InvariantCulture) + " dB";
		}

		/// <summary>
		/// Loads the vorbis comment of the tag header.
		/// </summary>
		public void LoadTag(VorbisTag vorbisTag)
		{
			// Opus often omits the vorbis framing bit.
			vorbisTag.IsFlac = true;
			using (MemoryStream commentStream = new(CommentPayload, false))
			{
				vorbisTag.LoadFromStream(commentStream, Filename, SeekOrigin.Begin, 0);
			}

			string? pictureData = vorbisTag.GetNamedTag(PICTURE_FIELD);
			// Picture fields are removed from the text tags so they reach the tag only as decoded
			// pictures.
			vorbisTag.RemoveField(PICTURE_FIELD);
			if (string.IsNullOrEmpty(pictureData))
			{
				return;
			}

			using MemoryStream pictureStream = new();
			List<long> offsets = new();
			foreach (string encoded in pictureData.Split(';', StringSplitOptions.RemoveEmptyEntries))
			{
				if (TryDecodeBase64(encoded.Trim(), out byte[] pictureBytes))
				{
					offsets.Add(pictureStream.Position);
					pictureStream.Write(pictureBytes);
				}
			}
			vorbisTag.LoadVorbisPictures(pictureStream, offsets);
		}

		/// <summary>
		/// Writes the tags, in place when the tag pages can be rebuilt to the same size,
		/// otherwise by rewriting the file.
		/// </summary>
		public void SaveTag(string filename, VorbisTag vorbisTag, bool updateFileTime, bool changedReadOnlyAttribute, IImTagLogger? logger = null)
		{
			DateTime creationTime = File.GetCreationTime(filename);
			string? tempFilename = null;
			using (FileStream fileStream = new(filename, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
			{
				// Reloading under an exclusive handle makes the offsets match the current file
				// contents.
				LoadFromStream(fileStream, filename, 0);
				if (!Exists)
				{
					throw new IOException("File " + filename + " is not a valid Ogg Opus file");
				}

				if (!CanWriteTags)
				{
					throw new IOException("File " + filename + " has an Ogg page layout that cannot be tagged");
				}

				byte[] commentPacket = BuildCommentPacket(vorbisTag);

				// In-place writing is only chosen when the new pages have exactly the old byte
				// size and page count, so the audio pages never move.
				if (TryBuildInPlacePages(commentPacket, out List<byte[]> inPlacePages))
				{
					logger?.Debug("Opus: in-place tag write " + filename);
					fileStream.Position = TagPagesOffset;
					foreach (byte[] page in inPlacePages)
					{
						fileStream.Write(page);
					}
				}
				else
				{
					logger?.Debug("Opus: full rewrite " + filename);

					// Trailing data has to stay at the end of the comment packet, so no padding goes behind it.
					int paddingSize = _preservedTrailingData.Length == 0 ? PADDING_SIZE : 0;
					byte[] headerPackets = BuildPacket(commentPacket, paddingSize);
					// Header pages start at sequence 1 because OpusHead is page 0.
					List<byte[]> newHeaderPages = OggPageHeader.Paginate(headerPackets, SerialNumber, 1, 0);
					tempFilename = Path.GetTempFileName();
					try
					{
						using (FileStream tempStream = new(tempFilename, FileMode.Create, FileAccess.Write))
						{
							fileStream.Position = 0;
							ImTagHelpers.CopyStream(fileStream, tempStream, TagPagesOffset);
							foreach (byte[] page in newHeaderPages)
							{
								tempStream.Write(page);
							}

							// The sequence shift is the change in tag page count. For example,
							// going from 2 to 3 pages adds 1 to every audio page.
							CopyAudioPages(fileStream, tempStream, newHeaderPages.Count - TagPageCount);
						}
					}
					catch (IOException)
					{
						File.Delete(tempFilename);
						throw;
					}
				}
			}

			if (tempFilename != null)
			{
				// Copy back over the original file.
				File.Copy(tempFilename, filename, true);
				File.Delete(tempFilename);
			}

			if (!updateFileTime)
			{
				// Only the creation time is restored here.
				File.SetCreationTime(filename, creationTime);
			}

			if (changedReadOnlyAttribute)
			{
				ImTagHelpers.AddReadOnlyAttribute(filename);
			}
		}

		/// <summary>
		/// Strips all vorbis comments while keeping the vendor string.
		/// </summary>
		public void ClearTags(string filename, VorbisTag currentTag, bool updateFileTime, bool changedReadOnlyAttribute)
		{
			VorbisTag clearedTag = new(_iimTagSettings, null) { VendorName = currentTag.VendorName };
			SaveTag(filename, clearedTag, updateFileTime, changedReadOnlyAttribute, null);
		}

		/// <summary>
		/// Parses the <c>OpusHead</c> identification header.
		/// </summary>
		private bool TryParseHead(byte[] packet)
		{
			if (packet.Length < MIN_HEAD_SIZE || !StartsWith(packet, HeadMagic))
			{
				return false;
			}

			OpusVersion = packet[8];
			Channels = packet[9];
			PreSkip = BinaryPrimitives.ReadUInt16LittleEndian(packet.AsSpan(10));
			InputSampleRate = (int)BinaryPrimitives.ReadUInt32LittleEndian(packet.AsSpan(12));
			OutputGain = BinaryPrimitives.ReadInt16LittleEndian(packet.AsSpan(16));
			ChannelMappingFamily = packet[18];

			// The major version must be zero.
			return (OpusVersion & 0xF0) == 0 && Channels > 0;
		}

		private static bool StartsWith(byte[] data, byte[] magic)
		{
			return data.AsSpan().StartsWith(magic);
		}

		private static bool TryDecodeBase64(string encoded, out byte[] data)
		{
			// The buffer is sized from the text length, which is at least the decoded length for
			// valid base64; it is trimmed to the bytes written.
			data = new byte[encoded.Length * 3 / 4];
			if (Convert.TryFromBase64String(encoded, data, out int written))
			{
				data = data[..written];
				return true;
			}

			return false;
		}

		private byte[] BuildCommentPacket(VorbisTag vorbisTag)
		{
			List<VorbisCommentField> extraFields = new();
			foreach (VorbisPicture picture in vorbisTag.PictureList)
			{
				using MemoryStream pictureStream = new();
				picture.SaveToStream(pictureStream, false);
				extraFields.Add(new VorbisCommentField
				{
					Key = PICTURE_FIELD,
					Content = Convert.ToBase64String(pictureStream.GetBuffer(), 0, (int)pictureStream.Length),
				});
			}

			using MemoryStream stream = new();
			stream.Write(TagsMagic);
			vorbisTag.SaveCommentsToStream(stream, extraFields);

			// The trailing data is rewritten next to the comments, so it lands inside
			// the comment packet where the decoder looks for it.
			stream.Write(_preservedTrailingData);
			return stream.ToArray();
		}

		/// <summary>
		/// Appends a padding area to a packet.
		/// </summary>
		private static byte[] BuildPacket(byte[] comments, int paddingSize)
		{
			byte[] packet = new byte[comments.Length + paddingSize];
			comments.CopyTo(packet, 0);
			return packet;
		}

		/// <summary>
		/// Rebuilds the comment header pages so that the audio pages do not have to move.
		/// </summary>
		private bool TryBuildInPlacePages(byte[] comments, out List<byte[]> pages)
		{
			pages = new List<byte[]>();
			// The target is the exact byte span between the first tag page and the first audio
			// page.
			int targetSize = (int)(AudioDataOffset - TagPagesOffset);

			// Trailing data leaves no room for padding, so the packet has to fit exactly.
			int paddingSize = _preservedTrailingData.Length == 0 ? 4 : 1;

			// The estimated padding is the remaining room after the headers and lacing that the
			// unpadded packet needs.
			int payloadSize = targetSize - PageOverhead(comments.Length) - comments.Length;
			if ((paddingSize == 1 && payloadSize != 0) || payloadSize > MAX_IN_PLACE_PADDING)
			{
				return false;
			}

			for (int attempt = 0; attempt < paddingSize && payloadSize >= 0; attempt++)
			{
				List<byte[]> candidate = OggPageHeader.Paginate(BuildPacket(comments, payloadSize), SerialNumber, 1, 0);

				int candidateSize = 0;
				foreach (byte[] page in candidate)
				{
					candidateSize += page.Length;
				}

				if (candidateSize == targetSize && candidate.Count == TagPageCount)
				{
					pages = candidate;
					return true;
				}

				// Padding changes the lacing and header count, so the size error is fed back and
				// the packet is paginated again.
				payloadSize += targetSize - candidateSize;
			}

			return false;
		}

		/// <summary>
		/// Bytes a paginated packet needs on top of its own length.
		/// </summary>
		private static int PageOverhead(int packetLength)
		{
			// One segment per 255 bytes plus the terminating segment. For example, 600 bytes give
			// 3 segments: 1 header of 27 bytes plus 3 lacing bytes, 30 in total.
			int segments = packetLength / 255 + 1;
			return ((segments + OggPageHeader.MAX_SEGMENTS - 1) / OggPageHeader.MAX_SEGMENTS) * OggPageHeader.FIXED_SIZE
				+ segments;
		}

		/// <summary>
		/// Determines the length of the vendor string plus comments, ignoring trailing padding.
		/// </summary>
		/// <returns>
		/// -1 if the payload is malformed.
		/// </returns>
		private static int GetCommentsLength(byte[] payload)
		{
			long position = 0;
			// The length is checked in long arithmetic, so a huge vendor length cannot wrap
			// around.
			if (!TryReadLength(payload, ref position, out uint vendorLength) || (position += vendorLength) > payload.Length)
			{
				return -1;
			}

			if (!TryReadLength(payload, ref position, out uint commentCount))
			{
				return -1;
			}

			// Each comment is a length plus data; any overrun marks the payload as malformed.
			for (long i = 0; i < commentCount; i++)
			{
				if (!TryReadLength(payload, ref position, out uint fieldLength) || (position += fieldLength) > payload.Length)
				{
					return -1;
				}
			}

			return (int)position;
		}

		private static bool TryReadLength(byte[] payload, ref long pos, out uint value)
		{
			value = 0;
			if (pos + 4 > payload.Length)
			{
				return false;
			}

			value = BinaryPrimitives.ReadUInt32LittleEndian(payload.AsSpan((int)pos));
			pos += 4;
			return true;
		}

		/// <summary>
		/// Copies the audio pages, renumbering them when the tag header grew or shrank.
		/// </summary>
		private void CopyAudioPages(Stream source, Stream dest, int sequenceShift)
		{
			source.Position = AudioDataOffset;
			if (sequenceShift == 0)
			{
				ImTagHelpers.CopyStream(source, dest, source.Length - AudioDataOffset);
				return;
			}

			// The buffer is sized for the largest possible page: 27 + 255 + 255 * 255 bytes.
			byte[] page = new byte[OggPageHeader.FIXED_SIZE + OggPageHeader.MAX_SEGMENTS + OggPageHeader.MAX_SEGMENTS * 255];
			while (source.Position < source.Length)
			{
				long offset = source.Position;
				OggPageHeader? header = OggPageHeader.Read(source);
				// An unreadable or truncated tail is copied as it is, so no bytes are lost.
				if (header == null || offset + header.TotalSize > source.Length)
				{
					source.Position = offset;
					ImTagHelpers.CopyStream(source, dest, source.Length - offset);
					return;
				}

				source.Position = offset;
				Span<byte> pageBytes = page.AsSpan(0, header.TotalSize);
				source.ReadExactly(pageBytes);
				// Only pages of this stream are renumbered; interleaved streams keep their own
				// numbering.
				if (header.SerialNumber == SerialNumber)
				{
					OggPageHeader.Renumber(pageBytes, (uint)(header.SequenceNumber + sequenceShift));
				}

				dest.Write(pageBytes);
			}
		}
	}
}
