/*
 * Streams 20,000 seeded random bytes from LocalMediaServer to a client that sends "Icy-MetaData:
 * 1", then walks the response body by hand to check the ICY framing. The body must hold 8192 audio
 * bytes, a length byte with a title block, 8192 more audio bytes, a zero length byte, and then the
 * remaining audio.
 */
using System;
using System.IO;
using System.IO.Pipelines;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Helium.Upnp.Server;

namespace Helium.Upnp.Tests
{
    public sealed class IcyStreamTests
    {
        [Fact]
        public async Task A_client_asking_for_ICY_metadata_gets_the_title_once_after_8192_audio_bytes_then_empty_blocks()
        {
            var audio = new byte[20_000];
            new Random(8).NextBytes(audio);
            using var server = new LocalMediaServer(new TestLog(), new TestSettings { UpnpCastPort = Loopback.FreePort() });
            server.SetAudioFeed(PipeReader.Create(new MemoryStream(audio)));
            server.SetNowPlayingMetadata("Pier Lights", "Mira Vale", null);
            var stream = new UriBuilder(server.Start(".mp3")) { Host = "127.0.0.1" }.Uri;

            using var http = new HttpClient();
            using var request = new HttpRequestMessage(HttpMethod.Get, stream);
            request.Headers.Add("Icy-MetaData", "1");
            using var response = await http.SendAsync(request);
            var body = await response.Content.ReadAsByteArrayAsync();

            Assert.True(server.LastClientRequestedIcyMetadata);
            Assert.Equal("8192", response.Headers.GetValues("icy-metaint").Single());
            Assert.Equal(audio[..8192], body[..8192]);
            // The byte after each 8192-byte audio chunk gives the metadata length in 16-byte
            // units. The title is padded with zeros up to that length, hence TrimEnd('\0').
            var blockLength = body[8192] * 16;
            Assert.Equal("StreamTitle='Mira Vale - Pier Lights';", Encoding.UTF8.GetString(body, 8193, blockLength).TrimEnd('\0'));
            var next = 8193 + blockLength;
            Assert.Equal(audio[8192..16384], body[next..(next + 8192)]);
            // The second length byte is 0 because the title is only sent once. The last 3,616
            // bytes (20,000 − 16,384) follow with no marker, since fewer than 8192 remain.
            Assert.Equal(0, body[next + 8192]);
            Assert.Equal(audio[16384..], body[(next + 8193)..]);
        }
    }
}
