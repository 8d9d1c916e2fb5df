// Stand-in UPnP media renderer as a program:
//   dotnet run --project stubs/UpnpRenderer.StandIn -- [--address IP] [--port PORT] [--name NAME] [--media-dump FILE]
// --address is the address of this machine it serves on (default: its LAN address, else 127.0.0.1).
using System;
using System.Net;
using System.Threading;

namespace UpnpRenderer.StandIn;

public static class Program
{
    public static int Main(string[] args)
    {
        var address = RendererStandIn.DefaultAddress();
        var port = 49300;
        var name = "Helium test renderer";
        string mediaDump = null;
        for (var i = 0; i + 1 < args.Length; i++)
        {
            switch (args[i])
            {
                case "--address": address = IPAddress.Parse(args[++i]); break;
                case "--port": port = int.Parse(args[++i]); break;
                case "--name": name = args[++i]; break;
                case "--media-dump": mediaDump = args[++i]; break;
            }
        }

        using var renderer = new RendererStandIn(address, port, name, mediaDump);
        renderer.Start();
        Console.WriteLine($"{name} ({renderer.Udn}) at {renderer.DescriptionUrl}; AVTransport control {renderer.ControlUrl}. Ctrl+C stops it.");

        using var stop = new ManualResetEventSlim();
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
        stop.Wait();
        return 0;
    }
}
