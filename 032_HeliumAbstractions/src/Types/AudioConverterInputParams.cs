/*
 * Input for one audio conversion: command, source and destination, tool paths, a 64-bit flag,
 * quality, and Start and End values.
 */
namespace Helium.Abstractions.Types;

public class AudioConverterInputParams
{
    public string Command { get; set; }

    public string Source { get; set; }

    public string Destination { get; set; }

    public string BassBasePath { get; set; }

    public string LamePath { get; set; }

    public bool Supports64Bit { get; set; }

    public int Quality { get; set; }

    public int Start { get; set; }

    public int End { get; set; }
}
