using System.Collections.Generic;
using System.IO;
using ZalreLia.Abstractions.Interfaces;

namespace ZalreLia.AudioFormats.Ogg
{
	/// <summary>
	/// This class provides a method to handle a stream, find out if it has segmented vorbis comment blocks, and loads
	/// it into the memory, so it can be handled as a single, continous vorbis comment block.
	/// </summary>
	public static class SegmentedOggTagLoader
	{
		/// <summary>
		/// Scans Ogg pages from the start, records where each piece of the comment packet sits,
		/// then copies those pieces into one MemoryStream. The source position is changed and left
		/// wherever the last read ended.
		/// </summary>
		public static Stream GetSegmentedTagStream(Stream sourceStream, IImTagLogger log, out bool hasSegments)
		{
			OggHeaderEx oggHeader = new OggHeaderEx();
			OggReadingState state = OggReadingState.None;

			Dictionary<long, long> blockOfTagData = new Dictionary<long, long>();

			sourceStream.Position = 0;
			uint tagStreamSerialNumber = 0;

			// Despite the name, true means scanning continues; it turns false at the first page
			// after the tag that is invalid or not a continuation.
			bool isEndOfTag = true;
			while (isEndOfTag && sourceStream.Position < sourceStream.Length)
			{
				oggHeader.LoadFromStream(sourceStream);

				if (state == OggReadingState.ReadingTag && !oggHeader.IsValid)
				{
					isEndOfTag = false;
					continue;
				}

				// Handle LoadTag here
				if (oggHeader.CommentType == CommentType.Comments)
				{
					// Zero means not yet set, so the first comment page fixes which logical stream
					// later continuation pages must match.
					if (tagStreamSerialNumber == 0) tagStreamSerialNumber = oggHeader.StreamSerialNumber;
					state = OggReadingState.ReadingTag;
					log?.Info($"Found tag segment at: {oggHeader.DataPosition}, size: {oggHeader.PackageSize}, id: {oggHeader.StreamSerialNumber}");
					blockOfTagData.Add(oggHeader.DataPosition, oggHeader.PackageSize);
					continue;
				}

				// Handle a segmented stream here
				if (state == OggReadingState.ReadingTag && (oggHeader.PageFlags == PageFlags.FirstPacketContinued))
				{

					log?.Info($"Found continued tag segment at: {oggHeader.DataPosition}, size: {oggHeader.PackageSize}, id: {oggHeader.StreamSerialNumber}");
					if (oggHeader.StreamSerialNumber == tagStreamSerialNumber)
					{
						blockOfTagData.Add(oggHeader.DataPosition, oggHeader.PackageSize);
					}

					continue;
				}

				if (state == OggReadingState.ReadingTag)
				{
					isEndOfTag = false;
				}
			}

			// End of Tag found - construct vorbis comment block
			MemoryStream tagStream = new MemoryStream();

			int counter = 0;
			foreach (long offset in blockOfTagData.Keys)
			{
				// Dictionary key order is only insertion order while nothing is removed, which
				// holds here, so pieces are joined in file order.
				long datasize = offset;
				long packageSize = blockOfTagData[datasize];

				// Only the first piece carries the 7 leading bytes before the comment data;
				// continuation pieces are copied whole.
				if (counter == 0) // Ignore first 7 bytes - OGG page header segment here
				{
					datasize += 7;
					packageSize -= 7;
				}

				// Lengths are clamped to what the file still holds, e.g. a size of 300 at 50 bytes
				// before the end copies 50.
				long available = sourceStream.Length - datasize;
				if (packageSize > available) packageSize = available;
				if (packageSize < 0) packageSize = 0;

				sourceStream.Position = datasize;

				byte[] data = new byte[packageSize];
				sourceStream.Read(data, 0, data.Length);
				tagStream.Write(data, 0, data.Length);

				log?.Info($"Adding substream: ofs:{datasize}, len:{packageSize}");

				counter++;
			}

			hasSegments = blockOfTagData.Keys.Count > 1;
			tagStream.Position = 0;
			return tagStream;

		}
	}
}
