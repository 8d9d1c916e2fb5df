/*
 * Pairs a plugin file name with the BASS handle from loading it.
 */
using System.Diagnostics.CodeAnalysis;

namespace Helium.Api.Logic.Win.Bass;

[ExcludeFromCodeCoverage]
public class BassPlugin(string filename)
{
    public int Handle { get; set; }
    public string FileName { get; set; } = filename;
}
