using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;

namespace Helium.Ai.Cli;

/// <summary>
/// A failure surfaced by a coding agent CLI: it exited non-zero.
/// </summary>
public sealed class CliProcessException : Exception
{
    public int ExitCode { get; }

    public CliProcessException(int exitCode, string standardError)
        : base(string.IsNullOrWhiteSpace(standardError) ? $"The CLI exited with code {exitCode}." : standardError.Trim())
    {
        ExitCode = exitCode;
    }
}

/// <summary>Runs CLIs as child processes, streaming their standard output line by line.</summary>
public sealed class CliProcessRunner : ICliProcessRunner
{
    private const int MaxStandardErrorChars = 2000;

    public async IAsyncEnumerable<string> RunAsync(
        CliCommand command,
        [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        var standardError = new StringBuilder();
        using var process = new Process { StartInfo = CreateStartInfo(command) };
        process.ErrorDataReceived += (_, e) =>
        {
            // The output-received event fires on another thread; the cap bounds the text kept for
            // the exception, and one line may still go past 2000 characters.
            if (e.Data is not null && standardError.Length < MaxStandardErrorChars)
                standardError.AppendLine(e.Data);
        };

        process.Start();
        var exited = false;
        try
        {
            process.BeginErrorReadLine();

            // Write the prompt immediately: a full stdin pipe buffer would otherwise
            // stall the child and deadlock the read loop below. Close the stream so
            // one-shot runs see EOF.
            await process.StandardInput.WriteAsync(command.StandardInput.AsMemory(), cancellationToken);
            process.StandardInput.Close();

            while (await process.StandardOutput.ReadLineAsync(cancellationToken) is { } line)
                yield return line;

            await process.WaitForExitAsync(cancellationToken);
            exited = true;
            // This is checked after stdout is drained, so every line already yielded stays with
            // the caller even when the run fails.
            if (process.ExitCode != 0)
                throw new CliProcessException(process.ExitCode, standardError.ToString());
        }
        finally
        {
            // Kills the whole tree only when the loop did not finish, such as a cancelled token or
            // a consumer that stopped early, so no orphaned CLI stays running.
            if (!exited && !process.HasExited) process.Kill(entireProcessTree: true);
        }
    }

    private static ProcessStartInfo CreateStartInfo(CliCommand command)
    {
        var start = new ProcessStartInfo
        {
            WorkingDirectory = command.WorkingDirectory,
            UseShellExecute = false,
            CreateNoWindow = true,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            StandardInputEncoding = new UTF8Encoding(false),
            StandardOutputEncoding = Encoding.UTF8,
            StandardErrorEncoding = Encoding.UTF8,
        };
        // A null environment keeps the inherited variables unchanged; given entries override them.
        foreach (var (key, value) in command.Environment ?? new Dictionary<string, string>())
            start.Environment[key] = value;

        // Windows installs these CLIs as .cmd shims (e.g. npm's claude.cmd). CreateProcess
        // cannot execute a batch file directly, so launch through cmd.exe, which re-parses
        // the arguments itself — every argument gets the same quoting rule.
        if (command.FileName.EndsWith(".cmd", StringComparison.OrdinalIgnoreCase))
        {
            start.FileName = Path.Combine(Environment.SystemDirectory, "cmd.exe");
            // With /s, cmd strips only the outer quotes, leaving each quoted argument intact.
            start.Arguments = "/d /s /c \"" +
                string.Join(" ", new[] { command.FileName }.Concat(command.Arguments).Select(QuoteForCmd)) + "\"";
        }
        else
        {
            start.FileName = command.FileName;
            foreach (var argument in command.Arguments) start.ArgumentList.Add(argument);
        }

        return start;
    }

    // Quoting rule for arguments run through cmd.exe /s /c: quote empty arguments and
    // arguments holding whitespace or cmd's metacharacters, doubling embedded quotes.
    private static string QuoteForCmd(string argument)
    {
        if (argument.Length != 0 && !argument.Any(static c =>
                char.IsWhiteSpace(c) || c is '&' or '|' or '<' or '>' or '^' or '(' or ')' or '"'))
            return argument;
        // An empty argument becomes "" so it still counts as an argument.
        return "\"" + argument.Replace("\"", "\"\"") + "\"";
    }
}
