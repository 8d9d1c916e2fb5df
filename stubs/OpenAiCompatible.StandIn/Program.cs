// Stand-in AI provider as a program:
//   dotnet run --project stubs/OpenAiCompatible.StandIn -- [--urls http://127.0.0.1:5598] [--key KEY]
// Point Helium at it with HELIUM_OPENAI_URL=http://127.0.0.1:5598/v1 and the OpenAI provider.
using Microsoft.AspNetCore.Builder;

namespace OpenAiCompatible.StandIn;

public static class Program
{
    public static int Main(string[] args)
    {
        string urls = "http://127.0.0.1:5598";
        string key = null;
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--urls")
            {
                urls = args[++i];
            }
            else if (args[i] == "--key")
            {
                key = args[++i];
            }
        }

        WebApplication app = ChatStandIn.Build(urls.Split(';', StringSplitOptions.RemoveEmptyEntries), key);
        Console.WriteLine($"OpenAI-compatible stand-in on {urls}/v1");
        app.Run();
        return 0;
    }
}
