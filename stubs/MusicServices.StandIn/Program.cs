// Stand-in music web services as a program:
//   dotnet run --project stubs/MusicServices.StandIn -- --data DIR --urls http://127.0.0.1:PORT
using Microsoft.AspNetCore.Builder;

namespace MusicServices.StandIn;

public static class Program
{
    public static int Main(string[] args)
    {
        string data = null;
        string urls = "http://127.0.0.1:5599";
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--data")
            {
                data = args[++i];
            }
            else if (args[i] == "--urls")
            {
                urls = args[++i];
            }
        }

        if (data == null || !Directory.Exists(data))
        {
            Console.Error.WriteLine("usage: MusicServices.StandIn --data DIR [--urls http://127.0.0.1:PORT]");
            return 2;
        }

        WebApplication app = StandInServer.Build(data, urls.Split(';', StringSplitOptions.RemoveEmptyEntries));
        Console.WriteLine($"Music services stand-in on {urls}, data {Path.GetFullPath(data)}");
        app.Run();
        return 0;
    }
}
