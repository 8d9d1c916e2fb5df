/*
 * Carries a find-and-replace request: search text, replacement, regex flag and a Result flag.
 */
namespace Helium.App.Features.TagEditor;

public record ReplacePayload(bool Result, string Replace, string With, bool IsRegExp);
