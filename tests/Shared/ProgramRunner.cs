/*
 * Starts a program built beside the tests through the dotnet host, with both output streams
 * redirected, and waits for it to exit. It returns the exit code together with everything the
 * program wrote to standard output and standard error.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Helium.Tests.Shared
{
    /// <summary>
    /// Runs a console program built beside the tests and collects its exit code and output.
    /// </summary>
    public static class ProgramRunner
    {
        public static (int ExitCode, string Output, string Error) Run(string assemblyFile, params string[] args)
        {
            // When DOTNET_HOST_PATH is set, the program runs with the host it names; otherwise
            // "dotnet" is found on the path.
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            // The assembly path is made absolute from the test output folder. Each argument is
            // added separately, so no quoting is needed.
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, assemblyFile));
            foreach (var arg in args)
            {
                start.ArgumentList.Add(arg);
            }

            using var process = Process.Start(start);
            // Standard error is read in the background while standard output is read to its end.
            // Reading them one after the other could block if the program fills the unread pipe.
            var error = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return (process.ExitCode, output, error.Result);
        }
    }
}
