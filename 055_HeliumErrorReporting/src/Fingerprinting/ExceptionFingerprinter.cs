namespace Helium.ErrorReporting.Fingerprinting;

using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Computes stable fingerprints (64 lower-case hex characters, SHA-256) that group occurrences of the
/// same error across runs and machines.
/// </summary>
public static class ExceptionFingerprinter
{
    /// <summary>
    /// Fingerprint of the exception type and its normalised top stack frames, for the exception and
    /// up to <paramref name="maxInnerExceptionDepth"/> inner exceptions. An exception without a usable
    /// stack adds its message instead, so stack-less reports of different text stay apart.
    /// </summary>
    public static string Compute(Exception exception, int maxStackFrames, int maxInnerExceptionDepth)
    {
        var builder = new StringBuilder();
        var depth = 0;

        for (var current = exception; current is not null && depth <= maxInnerExceptionDepth; current = current.InnerException, depth++)
        {
            var stack = NormalizeStackTrace(current.StackTrace, maxStackFrames);

            builder.Append(current.GetType().FullName).Append('\n');
            builder.Append(stack.Length > 0 ? stack : current.Message).Append("\n--\n");
        }

        return Hash(builder.ToString());
    }

    /// <summary>
    /// Fingerprint of the exception types and messages only (no stack frames), for the exception and
    /// up to <paramref name="maxInnerExceptionDepth"/> inner exceptions.
    /// </summary>
    public static string ComputeTypeAndMessageOnly(Exception exception, int maxInnerExceptionDepth)
    {
        var builder = new StringBuilder();
        var depth = 0;

        for (var current = exception; current is not null && depth <= maxInnerExceptionDepth; current = current.InnerException, depth++)
        {
            builder.Append(current.GetType().FullName).Append('\n');
            builder.Append(current.Message).Append("\n--\n");
        }

        return Hash(builder.ToString());
    }

    /// <summary>
    /// Keeps the first <paramref name="maxStackFrames"/> frames that are not in System.* or
    /// Microsoft.* code, each reduced to its method signature (file paths and line numbers dropped),
    /// one per line. Returns an empty string when no such frame exists.
    /// </summary>
    public static string NormalizeStackTrace(string? stackTrace, int maxStackFrames)
    {
        if (string.IsNullOrEmpty(stackTrace))
        {
            return string.Empty;
        }

        var frames = new List<string>();

        foreach (var line in stackTrace.Split('\n'))
        {
            if (frames.Count >= maxStackFrames)
            {
                break;
            }

            var frame = line.Trim();
            if (!frame.StartsWith("at ", StringComparison.Ordinal))
            {
                continue;
            }

            frame = frame[3..];
            var location = frame.IndexOf(") in ", StringComparison.Ordinal);
            if (location >= 0)
            {
                frame = frame[..(location + 1)];
            }

            if (frame.StartsWith("System.", StringComparison.Ordinal) || frame.StartsWith("Microsoft.", StringComparison.Ordinal))
            {
                continue;
            }

            frames.Add(frame);
        }

        return string.Join("\n", frames);
    }

    private static string Hash(string value) =>
        Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(value)));
}
