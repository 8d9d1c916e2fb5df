using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.Models.Types;
using Keyfinder;
using System;
using System.Windows.Automation;
using Telerik.Windows.Controls;
using Un4seen.Bass;
using Un4seen.BassWasapi;
using Keyfinder;
using System.Threading;

namespace Helium.App.Helpers
{
    /// <summary>
    /// Detects a track's key with KeyFinder from BASS-decoded float samples, and converts between
    /// key chords and wheel notation.
    /// </summary>
    public static class MusicKeyHandler
    {
        public static string KeyChordToCamelotWheel(Keyfinder.KeyChord chord)
        {
            return CamelotWheel.KeyChordToCamelotWheel(chord);
        }

        public static string CamelotWheelToChord(string camelotWheel)
        {
            return CamelotWheel.CamelotWheelToChord(camelotWheel);
        }

        /// <summary>
        /// A null filename yields Silence without touching BASS; a file BASS cannot open throws
        /// InvalidOperationException.
        /// </summary>
        public static Keyfinder.KeyChord FromFilename(string filename, IProgress<int> progress, CancellationToken ct)
        {
            if (filename == null)
                return KeyChord.Silence;

            int decoder = Bass.BASS_StreamCreateFile(filename, 0, 0, BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_SAMPLE_FLOAT | BASSFlag.BASS_STREAM_PRESCAN);
            if (decoder == 0)
                throw new InvalidOperationException("Could not create stream: " + Bass.BASS_ErrorGetCode().ToString());

            BASS_CHANNELINFO info = Bass.BASS_ChannelGetInfo(decoder);
            int numChannels = info.chans;
            int sampleRate = info.freq;
            long streamLength = Bass.BASS_ChannelGetLength(decoder);
            // The width is taken from the sample flags of the decoded stream,
            // with 16 bits as the fallback.
            int resolution = info.Is32bit ? 32 : (info.Is8bit ? 8 : 16);
            // Bytes to frames, e.g. 1,764,000 bytes * 8 / 16 bits / 2 channels = 441,000 frames.
            long fileLengthSamples = streamLength * 8 / resolution / numChannels;

            using (AudioData audioData = new AudioData())
            {
                audioData.SetFrameRate((uint)sampleRate);
                audioData.SetChannels((uint)numChannels);
                // This ugly trick is needed to reduce the max. run time of the outer loop below.
                // If not done, the outer loop typically finishes only after a couple of seconds,
                // then the inner loop (over workspaceSize) has to handle tons of empty samples.
                audioData.AddToSampleCount((uint)(16384 * numChannels));


                using (KeyFinder kf = new KeyFinder())
                {
                    using (Workspace w = new Workspace())
                    {
                        // Integer division drops any final partial block of fewer than 16384
                        // frames, so that tail is never analysed.
                        long numOuterLoops = fileLengthSamples / (long)(16384);

                        float[] readBuff = new float[16384L * numChannels];

                        // The length is in bytes, since BASS_ChannelGetData takes a byte count;
                        // with 2 channels at 32 bits that is 16384 * 32 * 2 / 8 = 131,072 bytes.
                        int numSamplesToRead = (int)(16384L * resolution * numChannels / 8L);

                        try
                        {
                        for (var outerLoopIndex = 0; outerLoopIndex < numOuterLoops; outerLoopIndex++)
                        {
                            // Cancellation is checked once per block, so it takes effect within
                            // one 16384-frame read.
                            if (ct.IsCancellationRequested)
                                throw new OperationCanceledException("broke");

                            if (Bass.BASS_ChannelGetData(decoder, readBuff, numSamplesToRead | (int)BASSData.BASS_DATA_FLOAT) <= 0)
                                throw new InvalidOperationException("End of stream reached prematurely");

                            for (var i = 0; i < readBuff.Length; i++)
                            {
                                var val = readBuff[i]; // BASS outputs floating-point values!

                                // The buffer is interleaved, so index i covers channel i %
                                // numChannels; each block overwrites the same sample slots sized
                                // earlier.
                                audioData.SetSample((uint)i, val);

                            }

                            kf.ProgressiveChromagram(audioData, w);

                            if (progress != null)
                            {
                                // Reported progress runs from 0 to just under 100, since it uses
                                // the index before the block finishes.
                                var perc = 1 / (double)numOuterLoops * outerLoopIndex * 100;

                                progress.Report((int)perc);
                            }
                        }
                        }
                        catch
                        {
                            Bass.BASS_StreamFree(decoder);
                            throw;
                        }

                        // The stream is freed here on success; a throw inside the loop frees it
                        // before leaving.
                        Bass.BASS_StreamFree(decoder);

                        // process any remainder
                        kf.FinalChromagram(w);
                        return kf.KeyOfChromagram(w);
                    }
                }
            }
        }
    }

}
