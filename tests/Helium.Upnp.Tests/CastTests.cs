/*
 * Drives discovery, playback control and the local media server against a RendererStandIn. Each
 * test class instance starts its own renderer on loopback, with a fresh cast port and a temp
 * folder for the audio the renderer fetches. The discovery tests read what UpnpDeviceLocator
 * reports. The cast test streams a file through LocalMediaServer, plays it through
 * UpnpPlaybackEngine and asks the renderer for its state with Loopback.AskAsync. The remaining
 * tests cover SOAP faults, classifying a busy port, SingleStreamGate preemption and
 * CoalescingCommandQueue disposal.
 */
using System;
using System.IO;
using System.IO.Pipelines;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Helium.Abstractions.Interfaces.Upnp;
using Helium.App.Models.Types;
using Helium.Upnp.Discovery;
using Helium.Upnp.Playback;
using Helium.Upnp.Server;
using Helium.Upnp.Transport;
using UpnpRenderer.StandIn;

namespace Helium.Upnp.Tests
{
    /// <summary>
    /// Casting through 008's own classes to the renderer stand-in, which serves on loopback and
    /// answers the SSDP search on this machine.
    /// </summary>
    public sealed class CastTests : IDisposable
    {
        /// <summary>
        /// The GUID suffix gives each test instance its own folder; Dispose deletes it recursively.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "helium-upnp-" + Guid.NewGuid().ToString("N"));
        private readonly string _dump;
        private readonly RendererStandIn _renderer;
        private readonly TestLog _log = new();
        /// <summary>
        /// Loopback.FreePort releases the port before returning it, so the port is free when picked
        /// but is not held for the server.
        /// </summary>
        private readonly TestSettings _settings = new() { UpnpCastPort = Loopback.FreePort() };

        public CastTests()
        {
            Directory.CreateDirectory(_folder);
            _dump = Path.Combine(_folder, "fetched.bin");
            // The renderer writes whatever audio it fetches to _dump. The cast test waits for that
            // file to appear.
            _renderer = new RendererStandIn(IPAddress.Loopback, Loopback.FreePort(), "Living room", _dump);
            _renderer.Start();
        }

        public void Dispose()
        {
            // The renderer is disposed before its dump folder is deleted.
            _renderer.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task Discovery_finds_the_renderer_with_its_absolute_AVTransport_control_url()
        {
            using var locator = new UpnpDeviceLocator(_log, _settings);

            // Waits two seconds for search answers. Other devices may answer too, which is why
            // each test picks the renderer out by its Udn.
            var devices = await locator.DiscoverAsync(TimeSpan.FromSeconds(2));

            var device = Assert.Single(devices, d => d.Udn == _renderer.Udn);
            Assert.Equal("Living room", device.FriendlyName);
            Assert.Equal(_renderer.DescriptionUrl, device.Location);
            // Equality with _renderer.ControlUrl requires the reported control URL to be a full,
            // absolute Uri.
            Assert.Equal(_renderer.ControlUrl, device.AvTransportControlUrl);
        }

        [Fact]
        public async Task Background_listening_reports_a_renderer_that_comes_and_goes()
        {
            using var locator = new UpnpDeviceLocator(_log, _settings);
            // RunContinuationsAsynchronously keeps the awaiting test code from running inline on
            // the thread that calls TrySetResult.
            var found = new TaskCompletionSource<UpnpDeviceDescriptor>(TaskCreationOptions.RunContinuationsAsynchronously);
            var lost = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            var other = new RendererStandIn(IPAddress.Loopback, Loopback.FreePort(), "Kitchen", null);
            // The handlers filter by Udn because the fixture's own renderer may also be reported.
            // TrySetResult ignores repeated announcements after the first.
            locator.DeviceFound += (_, d) => { if (d.Udn == other.Udn) found.TrySetResult(d); };
            locator.DeviceLost += (_, udn) => { if (udn == other.Udn) lost.TrySetResult(udn); };
            locator.StartBackgroundListening();

            other.Start();
            var arrived = await found.Task.WaitAsync(TimeSpan.FromSeconds(10));
            // Disposing this second renderer must make the locator raise DeviceLost for its Udn
            // within ten seconds.
            other.Dispose();
            await lost.Task.WaitAsync(TimeSpan.FromSeconds(10));

            Assert.Equal("Kitchen", arrived.FriendlyName);
            Assert.Equal(other.ControlUrl, arrived.AvTransportControlUrl);
        }

        [Fact]
        public async Task Cast_of_a_file_is_fetched_whole_from_the_media_server_and_played_paused_and_stopped()
        {
            var file = Path.Combine(_folder, "track.mp3");
            var audio = new byte[100_000];
            // The fixed seed yields the same 100,000 bytes on every run. The dump the renderer
            // fetches must match them byte for byte.
            new Random(17).NextBytes(audio);
            File.WriteAllBytes(file, audio);

            using var server = new LocalMediaServer(_log, _settings);
            using var feed = File.OpenRead(file);
            // The server reads its audio from a pipe over the open file. The returned mediaUri is
            // the address the renderer is told to fetch.
            server.SetAudioFeed(PipeReader.Create(feed));
            var mediaUri = server.Start(".mp3");
            using var locator = new UpnpDeviceLocator(_log, _settings);
            var device = (await locator.DiscoverAsync(TimeSpan.FromSeconds(2))).Single(d => d.Udn == _renderer.Udn);
            using var transport = new UpnpTransportController(_log);
            // The delegate turns an album id into a relative art path. The assertion below expects
            // that path resolved against mediaUri; for album 7 that is mediaUri's host with
            // "/art?albumId=7".
            var engine = new UpnpPlaybackEngine(transport, albumId => $"/art?albumId={albumId}");
            engine.Configure(device.AvTransportControlUrl, mediaUri);
            // The title contains "&" and "<", so it only comes back unchanged if the DIDL-Lite
            // metadata escapes it.
            var track = new HeliumTrack { Title = "Rock & Roll <Live>", Artist = "Mira Vale", Album = "Night Harbour", AlbumId = 7 };

            await engine.PlayAsync(track);
            // Polls until the renderer has saved the audio it fetched, for about ten seconds at
            // most.
            await Loopback.WaitForAsync(() => File.Exists(_dump));

            Assert.True(engine.IsPlaying);
            Assert.True(server.HasServedAudioRequest);
            Assert.Equal(audio, File.ReadAllBytes(_dump));
            Assert.Equal("PLAYING", await Loopback.AskAsync(device.AvTransportControlUrl, "GetTransportInfo", "CurrentTransportState"));
            // The renderer reads the title back out of the DIDL-Lite it was given.
            var didl = XDocument.Parse(await Loopback.AskAsync(device.AvTransportControlUrl, "GetPositionInfo", "TrackMetaData"));
            Assert.Equal("Rock & Roll <Live>", didl.Descendants().First(e => e.Name.LocalName == "title").Value);
            Assert.Equal(new Uri(mediaUri, "/art?albumId=7").ToString(), didl.Descendants().First(e => e.Name.LocalName == "albumArtURI").Value);

            // Pause goes straight through the transport controller rather than the engine, and the
            // renderer's state still moves to PAUSED_PLAYBACK.
            await transport.PauseAsync(device.AvTransportControlUrl);
            Assert.Equal("PAUSED_PLAYBACK", await Loopback.AskAsync(device.AvTransportControlUrl, "GetTransportInfo", "CurrentTransportState"));

            await engine.StopAsync();
            Assert.False(engine.IsPlaying);
            Assert.Equal("STOPPED", await Loopback.AskAsync(device.AvTransportControlUrl, "GetTransportInfo", "CurrentTransportState"));
        }

        [Fact]
        public async Task A_refused_action_fails_and_logs_the_renderers_UPnP_error()
        {
            using var transport = new UpnpTransportController(_log);

            // Nothing loaded yet, so the renderer refuses Pause with a SOAP fault.
            await Assert.ThrowsAsync<HttpRequestException>(() => transport.PauseAsync(_renderer.ControlUrl));

            // The logged message must hold both the action name and the renderer's fault code with
            // its description.
            Assert.Contains(_log.Messages, m => m.Contains("Pause") && m.Contains("701: Transition not available"));
        }

        [Fact]
        public void The_setup_check_and_the_media_server_tell_a_port_in_use_from_cast_to_not_set_up()
        {
            // Port 0 lets the system choose a free port. The listener stays bound, so the server
            // cannot take that port.
            var blocker = new TcpListener(IPAddress.Loopback, 0);
            blocker.Start();
            var port = ((IPEndPoint)blocker.LocalEndpoint).Port;
            using var server = new LocalMediaServer(_log, new TestSettings { UpnpCastPort = port });
            try
            {
                Assert.Equal(CastToSetupState.PortInUse, CastToSetupChecker.Probe(port, server));
                // A busy port gives a plain InvalidOperationException rather than
                // CastToNotConfiguredException, and it leaves the server not running.
                var refused = Assert.Throws<InvalidOperationException>(() => server.Start());
                Assert.IsNotType<CastToNotConfiguredException>(refused);
                Assert.False(server.IsRunning);
            }
            finally
            {
                // Stopped in finally, so the port is released even if an assertion fails, because
                // the same server starts on it next.
                blocker.Stop();
            }

            // Once free, the server takes the port, and the check sees its own cast there.
            server.Start();
            // When the server itself holds the port, Probe reports casting in progress instead of
            // PortInUse.
            Assert.Equal(CastToSetupState.ReadyCastingInProgress, CastToSetupChecker.Probe(port, server));
            // Access denied (no URL reservation, on Windows) reads as cast-to not set up.
            Assert.Equal(CastToSetupState.NotConfigured, CastToSetupChecker.ClassifyBindFailure(new HttpListenerException(5)));
        }

        [Fact]
        public async Task Of_two_requests_that_preempt_the_same_stream_the_later_one_gets_the_stream()
        {
            using var gate = new SingleStreamGate();
            // This first lease holds the stream; the two requests after it wait behind it.
            var live = await gate.AcquireAsync(CancellationToken.None);
            var first = gate.AcquireAsync(CancellationToken.None);
            var second = gate.AcquireAsync(CancellationToken.None);

            // Releasing the live lease lets the first waiter through, but its token is already
            // cancelled because the second request preempted it. The second request must get an
            // uncancelled lease within five seconds.
            live.Dispose();
            using (var firstLease = await first)
                Assert.True(firstLease.Token.IsCancellationRequested);
            using var secondLease = await second.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.False(secondLease.Token.IsCancellationRequested);
        }

        [Fact]
        public async Task Disposing_the_command_queue_while_a_command_runs_lets_the_run_finish()
        {
            var running = new TaskCompletionSource();
            var release = new TaskCompletionSource();
            // No delay. The command action signals that it has started, then waits until the test
            // releases it.
            var queue = new CoalescingCommandQueue<int>(TimeSpan.Zero, async (_, _) => { running.SetResult(); await release.Task; }, _ => { });
            queue.Enqueue(1);
            await running.Task;

            // Disposes the queue while the action is still waiting. Once released, DrainAsync must
            // complete, so the run already in progress is allowed to finish.
            queue.Dispose();
            release.SetResult();
            await queue.DrainAsync();
        }
    }
}
