using System.Collections.Generic;
using System.IO;

namespace ZalreLia.AudioFormats.Opus
{
	/// <summary>
	/// Header packets of an Ogg stream.
	/// </summary>
	public sealed class OggHeaderPackets
	{
		/// <summary>
		/// Serial of the stream.
		/// </summary>
		public uint SerialNumber { get; set; }

		/// <summary>
		/// Packets of the stream, starting with its first packet.
		/// </summary>
		public List<byte[]> Packets { get; } = new();

		/// <summary>
		/// Pages the packets were read from.
		/// </summary>
		public List<OggPageHeader> Pages { get; } = new();

		/// <summary>
		/// End of the pages the packets were read from.
		/// </summary>
		public long EndOffset { get; set; }

		/// <summary>
		/// Whether the last page ends with unfinished data, for example packet segments are left over.
		/// Such a page cannot be safely replaced.
		/// </summary>
		public bool LastPageHasMoreData { get; set; }

		/// <summary>
		/// Whether pages of other streams are interleaved within the header pages.
		/// </summary>
		public bool IsMultiplexed { get; set; }
	}

	/// <summary>
	/// Reads packets from the pages of an Ogg stream.
	/// </summary>
	public static class OggPacketReader
	{
		/// <summary>
		/// Upper bound for a single packet, to keep a hostile stream from using endless memory.
		/// </summary>
		private const int MAX_PACKET_SIZE = 128 * 1024 * 1024;

		/// <summary>
		/// Reads the given number of packets of the first logical stream.
		/// Pages of other streams are skipped over.
		/// </summary>
		/// <returns>
		/// <c>null</c> if the stream ends or is invalid before all packets arrived.
		/// </returns>
		public static OggHeaderPackets? ReadPackets(Stream stream, int packetCount)
		{
			OggHeaderPackets result = new();
			using MemoryStream packet = new();
			bool serialLocked = false;
			// Packets may span several pages, so reading goes on page by page until enough packets
			// are complete.
			while (result.Packets.Count < packetCount)
			{
				OggPageHeader? header = OggPageHeader.Read(stream);
				if (header == null)
				{
					return null;
				}

				// The first page read fixes the serial; from then on only pages of that stream are
				// collected.
				if (!serialLocked)
				{
					result.SerialNumber = header.SerialNumber;
					serialLocked = true;
				}
				else if (header.SerialNumber != result.SerialNumber)
				{
					// Pages of other streams may be interleaved within the header pages.
					result.IsMultiplexed = true;
					// The payload of a foreign page is skipped without being read.
					stream.Seek(header.DataSize, SeekOrigin.Current);
					continue;
				}

				result.Pages.Add(header);
				byte[] payload = new byte[header.DataSize];
				if (stream.ReadAtLeast(payload, payload.Length, false) < payload.Length)
				{
					return null;
				}

				int dataOffset = 0;
				for (int i = 0; i < header.LacingValues.Length; i++)
				{
					byte segmentSize = header.LacingValues[i];
					packet.Write(payload, dataOffset, segmentSize);
					dataOffset += segmentSize;
					// The limit is checked after each segment, so an endless chain of 255 segments
					// stops early.
					if (packet.Length > MAX_PACKET_SIZE)
					{
						return null;
					}

					// A segment shorter than 255 ends the packet, including a zero-length one.
					if (segmentSize < OggPageHeader.MAX_SEGMENTS)
					{
						result.Packets.Add(packet.ToArray());
						packet.SetLength(0);
						if (result.Packets.Count == packetCount)
						{
							// Segments left on the page after the last wanted packet mean the page
							// also holds other data.
							result.LastPageHasMoreData = i < header.LacingValues.Length - 1;
							break;
						}
					}
				}

				// EndOffset points behind the last page of this stream that was read, even when
				// foreign pages came earlier.
				result.EndOffset = header.Offset + header.TotalSize;
			}

			return result;
		}
	}
}
