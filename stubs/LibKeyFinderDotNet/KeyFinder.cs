// Stand-in for LibKeyFinderDotNet (AudioData, Workspace, KeyFinder: the .NET wrapper of the native
// libKeyFinder key detector), in the namespace its callers use. It takes the samples it is given
// and analyses nothing: KeyOfChromagram always returns KeyChord.None (no key found).
using System;

namespace Keyfinder
{
    public sealed class AudioData : IDisposable
    {
        public void SetFrameRate(uint frameRate)
        {
        }

        public void SetChannels(uint channels)
        {
        }

        public void AddToSampleCount(uint count)
        {
        }

        public void SetSample(uint index, float value)
        {
        }

        public void Dispose()
        {
        }
    }

    public sealed class Workspace : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public sealed class KeyFinder : IDisposable
    {
        public void ProgressiveChromagram(AudioData audio, Workspace workspace)
        {
        }

        public void FinalChromagram(Workspace workspace)
        {
        }

        public KeyChord KeyOfChromagram(Workspace workspace) => KeyChord.None;

        public void Dispose()
        {
        }
    }
}
