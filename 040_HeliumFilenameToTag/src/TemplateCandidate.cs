/*
 * Immutable record describing one scored template candidate with its fields and hyphen and remix
 * flags.
 */
namespace Helium.FilenameToTag;

public sealed record TemplateCandidate(
string Template,
IReadOnlyList<string> Fields,
int FieldCount,
int Score,
bool HasRemix,
bool StartsWithTrack,
bool HasHyphen,
int NumHyphens);
