/*
 * Implements the BPM calculator interface with a Calculate that always throws
 * PlatformNotSupportedException and never returns a value.
 */
using Helium.Api.Models.Interfaces;
using System;

namespace Helium.Api.Logic.Audio;

public class DummyBpmCalculator : IBpmCalculator
{
    public double Calculate(string filename)
    {
        throw new PlatformNotSupportedException("BPM calculation requires Windows (BASS.NET). Not available on this platform.");
    }
}
