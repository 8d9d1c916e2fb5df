/*
 * Rewrites the Xing header of an MPEG audio file using the counts reported by MpegChecker.
 * FixVbrTag measures the old tag by parsing the first frame, while FixBrokenXingHeader takes its
 * extent from the checker's XingEnd. Both then build a new tag in memory and pass it to
 * XingTagWriter with the old tag's length and start.
 */
using System.IO;

namespace Helium.App.Classes
{
	public class VbrFix
	{
		public static void FixVbrTag(string filename)
		{
			var checker = new MpegChecker();
			var mpegInfo = checker.CheckFile(filename);

			var syncs = mpegInfo.NumberOfSyncs;
			var mpegSize = mpegInfo.MpegDataSize;
			var audiostart = mpegInfo.AudioStartPosition;

			var expected = mpegInfo.XingExpectedOffset;

			var usedBytes = 0;

			// read Xing and check the tag size
			using (var file = new FileStream(filename, FileMode.Open, FileAccess.Read))
			{
				file.Position = audiostart;
				var frame = new MpegFrame();
				frame.ReadFromStream(file);

				// is there a Xing?
				frame.ReadXing(file);
				if (frame.IsXing)
				{
					// This is the number of bytes consumed by the frame and Xing reads. For audio
					// starting at 1000 and a stream left at 1417, it is 417. It stays 0 when no
					// Xing is found.
					usedBytes = (int) (file.Position - audiostart);
				}
			}

			// Now write the new header
			using (var ms = new MemoryStream())
			{
				XingTagWriter.SaveXingTag(ms, expected, (int) syncs, (int) mpegSize, -1);

				XingTagWriter.SaveXingStreamToFile(ms, filename, usedBytes, (int) audiostart);
			}
		}

		public static void FixBrokenXingHeader(string filename)
		{
			var checker = new MpegChecker();
			var mpegInfo = checker.CheckFile(filename);

			// write Xing to temporary stream
			var expected = mpegInfo.XingExpectedOffset;

			var syncs = mpegInfo.NumberOfSyncs;
			var mpegSize = mpegInfo.MpegDataSize;
			var audiostart = mpegInfo.AudioStartPosition;
			var usedBytes = mpegInfo.XingEnd - mpegInfo.AudioStartPosition;
			using (var ms = new MemoryStream())
			{
				XingTagWriter.SaveXingTag(ms, expected, (int) syncs, (int) mpegSize, -1);

				XingTagWriter.SaveXingStreamToFile(ms, filename, (int) usedBytes, (int) audiostart);
			}

		}
	}
}
