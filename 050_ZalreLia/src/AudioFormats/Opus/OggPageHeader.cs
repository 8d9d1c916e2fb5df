using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;

namespace ZalreLia.AudioFormats.Opus
{
	/// <summary>
	/// Header of an Ogg page.
	/// </summary>
	public sealed class OggPageHeader
	{
		/// <summary>
		/// Size of the fixed part of the page header.
		/// </summary>
		public const int FIXED_SIZE = 27;

		/// <summary>
		/// Maximum number of segments that fit on a page.
		/// </summary>
		public const int MAX_SEGMENTS = 255;

		/// <summary>
		/// Offset of the CRC field within the page header.
		/// </summary>
		private const int CRC_OFFSET = 22;

		/// <summary>
		/// Offset of the page sequence number within the page header.
		/// </summary>
		private const int SEQUENCE_OFFSET = 18;

		/// <summary>
		/// Block size used to scan backwards through a file.
		/// </summary>
		private const int BACKWARD_SCAN_BLOCK = 65536;

		/// <summary>
		/// Position of the page within the file.
		/// </summary>
		public long Offset { get; init; }

		/// <summary>
		/// Stream format revision.
		/// </summary>
		public byte Version { get; init; }

		/// <summary>
		/// Flags of the page.
		/// </summary>
		public OggPageFlags Flags { get; init; }

		/// <summary>
		/// Sample count up to this page.
		/// </summary>
		public long GranulePosition { get; init; }

		/// <summary>
		/// Serial of the stream the page belongs to.
		/// </summary>
		public uint SerialNumber { get; init; }

		/// <summary>
		/// Number of the page within the stream.
		/// </summary>
		public uint SequenceNumber { get; init; }

		/// <summary>
		/// Length table of the packet segments on this page.
		/// </summary>
		public byte[] LacingValues { get; init; } = System.Array.Empty<byte>();

		/// <summary>
		/// Length of the header including the lacing values.
		/// </summary>
		public int HeaderSize => FIXED_SIZE + LacingValues.Length;

		/// <summary>
		/// Number of bytes in the page payload.
		/// </summary>
		public int DataSize { get; init; }

		/// <summary>
		/// Length of the complete page.
		/// </summary>
		public int TotalSize => HeaderSize + DataSize;

		/// <summary>
		/// Checks whether a capture pattern starts at the given position.
		/// </summary>
		public static bool IsCapturePattern(System.ReadOnlySpan<byte> data)
		{
			// The four bytes "OggS" mark the start of every page; a shorter span never matches.
			return data.Length >= 4 && data[0] == (byte)'O' && data[1] == (byte)'g' && data[2] == (byte)'g' && data[3] == (byte)'S';
		}

		/// <summary>
		/// Reads the header of the page at the current position.
		/// </summary>
		public static OggPageHeader? Read(Stream stream)
		{
			long offset = stream.Position;
			System.Span<byte> fixedHeader = stackalloc byte[FIXED_SIZE];
			// A short read or a missing capture pattern yields null instead of an exception, so
			// callers can treat it as end of stream.
			if (stream.ReadAtLeast(fixedHeader, FIXED_SIZE, false) < FIXED_SIZE || !IsCapturePattern(fixedHeader))
			{
				return null;
			}

			// Byte 26 holds the segment count, so a header carries at most 255 lacing values.
			byte[] lacingValues = new byte[fixedHeader[26]];
			if (stream.ReadAtLeast(lacingValues, lacingValues.Length, false) < lacingValues.Length)
			{
				return null;
			}

			// The payload length is the sum of the lacing values, at most 255 * 255 = 65025 bytes,
			// so an int cannot overflow.
			int dataSize = 0;
			foreach (byte segmentSize in lacingValues)
			{
				dataSize += segmentSize;
			}

			return new OggPageHeader
			{
				Offset = offset,
				Version = fixedHeader[4],
				Flags = (OggPageFlags)fixedHeader[5],
				GranulePosition = BinaryPrimitives.ReadInt64LittleEndian(fixedHeader[6..]),
				SerialNumber = BinaryPrimitives.ReadUInt32LittleEndian(fixedHeader[14..]),
				SequenceNumber = BinaryPrimitives.ReadUInt32LittleEndian(fixedHeader[SEQUENCE_OFFSET..]),
				LacingValues = lacingValues,
				DataSize = dataSize,
			};
		}

		/// <summary>
		/// Builds a page around an already filled payload.
		/// The CRC is computed and inserted.
		/// </summary>
		public static byte[] BuildPage(OggPageFlags flags, long granulePosition, uint serialNumber, uint sequenceNumber,
			byte[] lacingValues, System.ReadOnlySpan<byte> data)
		{
			// The buffer starts zeroed, so the CRC field is still zero when the checksum is
			// computed below.
			byte[] page = new byte[FIXED_SIZE + lacingValues.Length + data.Length];
			"OggS"u8.CopyTo(page);
			page[4] = 0;
			page[5] = (byte)flags;
			BinaryPrimitives.WriteInt64LittleEndian(page.AsSpan(6), granulePosition);
			BinaryPrimitives.WriteUInt32LittleEndian(page.AsSpan(14), serialNumber);
			BinaryPrimitives.WriteUInt32LittleEndian(page.AsSpan(SEQUENCE_OFFSET), sequenceNumber);
			page[26] = (byte)lacingValues.Length;
			lacingValues.CopyTo(page, FIXED_SIZE);
			data.CopyTo(page.AsSpan(FIXED_SIZE + lacingValues.Length));

			// The CRC is computed over the whole page with its CRC field set to zero, and only
			// then written in.
			BinaryPrimitives.WriteUInt32LittleEndian(page.AsSpan(CRC_OFFSET), OggCrc.Compute(page));
			return page;
		}

		/// <summary>
		/// Sets the page sequence number and recomputes the CRC.
		/// </summary>
		public static void Renumber(System.Span<byte> page, uint sequenceNumber)
		{
			BinaryPrimitives.WriteUInt32LittleEndian(page[SEQUENCE_OFFSET..], sequenceNumber);
			// The old CRC must be cleared first, otherwise it would be fed into the new checksum.
			BinaryPrimitives.WriteUInt32LittleEndian(page[CRC_OFFSET..], 0);
			BinaryPrimitives.WriteUInt32LittleEndian(page[CRC_OFFSET..], OggCrc.Compute(page));
		}

		/// <summary>
		/// Checks the CRC of a complete page.
		/// </summary>
		public static bool HasValidChecksum(System.ReadOnlySpan<byte> page)
		{
			uint expected = BinaryPrimitives.ReadUInt32LittleEndian(page[CRC_OFFSET..]);
			// The CRC is computed on a copy, so the caller's page bytes stay unchanged.
			byte[] copy = page.ToArray();
			BinaryPrimitives.WriteUInt32LittleEndian(copy.AsSpan(CRC_OFFSET), 0);
			return OggCrc.Compute(copy) == expected;
		}

		/// <summary>
		/// Splits a packet into one or more pages.
		/// Only the last page carries the granule position.
		/// </summary>
		public static List<byte[]> Paginate(System.ReadOnlySpan<byte> packet, uint serialNumber, uint firstSequenceNumber,
			long granulePosition)
		{
			return Paginate(new[] { packet.ToArray() }, serialNumber, firstSequenceNumber, granulePosition);
		}

		/// <summary>
		/// Splits a sequence of packets into one or more pages.
		/// Only the last page carries the granule position.
		/// </summary>
		public static List<byte[]> Paginate(IReadOnlyList<byte[]> packets, uint serialNumber, uint firstSequenceNumber,
			long granulePosition)
		{
			List<byte> lacing = new();
			HashSet<int> packetEnds = new();
			using MemoryStream payload = new();
			foreach (byte[] packet in packets)
			{
				// A packet takes one 255 segment per full 255 bytes, plus a final shorter segment.
				// For example, 600 bytes give 255, 255, 90.
				for (int i = 0; i < packet.Length / MAX_SEGMENTS; i++)
				{
					lacing.Add(MAX_SEGMENTS);
				}

				// An exact multiple of 255 ends with a zero segment; without it the packet would
				// look like it continues. For example, 510 bytes give 255, 255, 0.
				lacing.Add((byte)(packet.Length % MAX_SEGMENTS));
				// The indices of terminating segments decide which pages may carry a granule
				// position.
				packetEnds.Add(lacing.Count - 1);
				payload.Write(packet);
			}

			List<byte[]> pages = new();
			// GetBuffer avoids a copy; reads stay within the written length because the offsets
			// follow the lacing sums.
			byte[] buffer = payload.GetBuffer();
			int segment = 0;
			int dataOffset = 0;
			uint sequence = firstSequenceNumber;
			while (segment < lacing.Count)
			{
				int segmentsInPage = System.Math.Min(MAX_SEGMENTS, lacing.Count - segment);
				byte[] pageLacing = lacing.GetRange(segment, segmentsInPage).ToArray();
				int dataLength = 0;
				bool packetEnded = false;
				for (int i = 0; i < segmentsInPage; i++)
				{
					dataLength += pageLacing[i];
					packetEnded |= packetEnds.Contains(segment + i);
				}

				// A page is flagged as continued when the previous page's last segment was 255,
				// meaning a packet runs across the page boundary.
				bool continued = segment > 0 && lacing[segment - 1] == MAX_SEGMENTS;
				pages.Add(BuildPage(
					continued ? OggPageFlags.Continued : OggPageFlags.None,
					packetEnded ? granulePosition : -1,
					serialNumber,
					sequence++,
					pageLacing,
					buffer.AsSpan(dataOffset, dataLength)));
				segment += segmentsInPage;
				dataOffset += dataLength;
			}

			return pages;
		}

		/// <summary>
		/// Finds the granule position of the last page of a stream.
		/// </summary>
		/// <remarks>
		/// The payload may contain capture patterns, so candidates are verified
		/// against the page checksum.
		/// </remarks>
		public static long FindLastGranulePosition(Stream stream, uint serialNumber)
		{
			// The extra FIXED_SIZE bytes let a header that starts near the end of the window be
			// read in full, even when it crosses into the next block.
			byte[] buffer = new byte[BACKWARD_SCAN_BLOCK + FIXED_SIZE];
			long windowEnd = stream.Length;
			while (windowEnd > 0)
			{
				long windowStart = System.Math.Max(0, windowEnd - BACKWARD_SCAN_BLOCK);
				int windowLength = (int)System.Math.Min(buffer.Length, stream.Length - windowStart);
				stream.Position = windowStart;
				stream.ReadExactly(buffer, 0, windowLength);

				// Scanning runs from the end backwards, so the first valid match is the last page
				// of the stream.
				for (int i = (int)(windowEnd - windowStart) - 1; i >= 0; i--)
				{
					// Candidates whose fixed header does not fit in the bytes read are skipped.
					if (i + FIXED_SIZE > windowLength || !IsCapturePattern(buffer.AsSpan(i)))
					{
						continue;
					}

					uint pageSerial = BinaryPrimitives.ReadUInt32LittleEndian(buffer.AsSpan(i + 14));
					long granulePosition = BinaryPrimitives.ReadInt64LittleEndian(buffer.AsSpan(i + 6));
					// Pages of other streams, pages with no finished packet (-1), and unknown
					// header versions are not used for the duration.
					if (pageSerial != serialNumber || granulePosition == -1 || buffer[i + 4] != 0)
					{
						continue;
					}

					if (IsValidPage(stream, windowStart + i))
					{
						return granulePosition;
					}
				}

				windowEnd = windowStart;
			}

			// With no matching page, 0 is returned, which the caller turns into a zero duration.
			return 0;
		}

		/// <summary>
		/// Checks the checksum of the page at the given position.
		/// </summary>
		private static bool IsValidPage(Stream stream, long offset)
		{
			stream.Position = offset;
			OggPageHeader? header = Read(stream);
			// A page that claims to run past the end of the stream is rejected before any buffer
			// is allocated.
			if (header == null || offset + header.TotalSize > stream.Length)
			{
				return false;
			}

			byte[] page = new byte[header.TotalSize];
			stream.Position = offset;
			stream.ReadExactly(page);
			return HasValidChecksum(page);
		}
	}
}
