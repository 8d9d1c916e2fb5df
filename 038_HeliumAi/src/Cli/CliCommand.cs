namespace Helium.Ai.Cli;

/// <summary>A fully resolved CLI invocation, ready to hand to an <see cref="ICliProcessRunner"/>.</summary>
public sealed record CliCommand(
    string FileName,
    IReadOnlyList<string> Arguments,
    string WorkingDirectory,
    string StandardInput,
    IReadOnlyDictionary<string, string>? Environment = null);

/// <summary>
/// How to spawn a CLI: an executable plus arguments that precede the provider's own ones.
/// </summary>
public sealed record CliExecutable(string FileName, IReadOnlyList<string> PrefixArguments)
{
    public CliCommand CreateCommand(
        IEnumerable<string> arguments,
        string workingDirectory,
        string standardInput,
        IReadOnlyDictionary<string, string>? environment = null)
    {
        // Prefix arguments always come first, so providers can wrap the executable (for example an
        // interpreter plus script) without reordering their own arguments.
        IReadOnlyList<string> args = [.. PrefixArguments, .. arguments];
        // A null environment is passed through unchanged rather than replaced with an empty
        // dictionary.
        return new CliCommand(FileName, args, workingDirectory, standardInput, environment);
    }
}
