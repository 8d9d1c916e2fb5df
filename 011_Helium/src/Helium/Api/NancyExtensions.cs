/*
 * Serves HTTP byte-range requests through Nancy. FromPartialFile opens a file and resolves the
 * Range header with ParseRange into a start offset and a byte count. It copies that slice into
 * memory with CopyStream and passes the buffer to FromPartialStream. FromPartialStream wraps the
 * buffer as a 206 response and sets content-range and content-length from the same header.
 */
using Nancy;
using System;
using System.Globalization;
using System.IO;

namespace Helium.Api
{
    public static class NancyExtensions
    {
        /// <summary>
        /// Copies at most the given number of bytes in 32 KB chunks, and stops early if the input
        /// ends first.
        /// </summary>
        public static void CopyStream(Stream input, Stream output, int bytes)
        {
            byte[] buffer = new byte[32768];
            int read;
            while (bytes > 0 &&
                   (read = input.Read(buffer, 0, Math.Min(buffer.Length, bytes))) > 0)
            {
                output.Write(buffer, 0, read);
                bytes -= read;
            }
        }

        public static Response FromPartialFile(this IResponseFormatter f, Request req, string path, string contentType)
        {
            // Get the file stream and respond to the range header!
            FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            long fullLength = stream.Length;
            long start = 0;
            // With no Range header, end stays 0, so no bytes are copied.
            long end = 0;
            foreach (var current in req.Headers["Range"])
            {
                long rangeEnd;
                ParseRange(current, fullLength, out start, out rangeEnd);
                // Turns the inclusive end into a byte count: bytes=100-199 gives start 100 and
                // rangeEnd 199, so the count is 100.
                end = rangeEnd - start + 1;
            }

            stream.Seek(start, SeekOrigin.Begin); //Seek the stream to the byte start

            MemoryStream memStream = new MemoryStream();

            // The count is clamped to the int range because CopyStream takes an int.
            CopyStream(stream, memStream, (int)Math.Min(end, int.MaxValue));
            stream.Dispose();

            memStream.Position = 0; //Reset the position

            // Pass off to the other partial stream return...
            return f.FromPartialStream(req, memStream, contentType, fullLength);
        }

        public static Response FromPartialStream(this IResponseFormatter f, Request req, Stream stream, string contentType, long fullLength)
        {
            Response resp = f.FromStream(stream, contentType)
                             .WithHeader("connection", "keep-alive")
                             .WithHeader("accept-ranges", "bytes");

            resp.StatusCode = (Nancy.HttpStatusCode)206; // Response code... Partial Content

            // Now we're going to handle the Range header
            foreach (var current in req.Headers["Range"])
            {
                long start;
                long rangeEnd;
                ParseRange(current, fullLength, out start, out rangeEnd);

                long end = rangeEnd - start + 1;
                // For example, bytes=0- on a 1000-byte file gives "bytes 0-999/1000" with a
                // content-length of 1000.
                string contentRange = $"bytes {start}-{rangeEnd}/{fullLength}";

                resp.WithHeader("content-range", contentRange);
                resp.WithHeader("content-length", end.ToString(CultureInfo.InvariantCulture));
            }

            return resp;
        }

        private static void ParseRange(string header, long fullLength, out long start, out long rangeEnd)
        {
            // Takes the text after '=', such as "100-199" from "bytes=100-199"; a header without
            // '=' throws here.
            string range = header.Split('=')[1];
            var match = System.Text.RegularExpressions.Regex.Match(range, @"(\d+)-(\d+)?");

            start = 0;
            rangeEnd = fullLength - 1;

            long value;
            if (long.TryParse(match.Groups[1].Value, NumberStyles.None, CultureInfo.InvariantCulture, out value))
            {
                start = value;
            }

            // A missing end, or one at or past the last byte, leaves rangeEnd at fullLength - 1.
            if (match.Groups[2].Success &&
                long.TryParse(match.Groups[2].Value, NumberStyles.None, CultureInfo.InvariantCulture, out value) &&
                value < rangeEnd)
            {
                rangeEnd = value;
            }

            // A start past the end moves to rangeEnd + 1, which gives a count of 0.
            if (start > rangeEnd)
            {
                start = Math.Max(rangeEnd + 1, 0);
            }
        }
    }
}
