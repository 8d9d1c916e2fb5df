/*
 * Joins a list of tracks into one encoded file. With normalization on, each track's gain comes
 * from its ReplayGain tags. InitStreamEx opens each track as a decode stream, changes its tempo,
 * applies gain and seeks it, and the track is then added to a 44.1 kHz stereo decode mixer. An
 * encoder on that mixer writes to a GUID-named temp file. The loop pulls mixer data in 16 KB
 * chunks and moves to the next track when the current one reaches its end offset or yields no
 * data. Tags are then written, and the temp file is copied to the destination and deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.Abstractions.Interfaces;
using Helium.App.Helpers;
using Helium.Core.Utils;
using Helium.Core.Utils.Win.Convert;
using ZalreLia;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Enc;
using Un4seen.Bass.AddOn.Fx;
using Un4seen.Bass.AddOn.Mix;
using Path = System.IO.Path;

namespace Helium.App.Features.Joiner
{
    public class AudioJoiner
    {
        /// <summary>
        /// Set by JoinFilesBasic to a GUID name under the short-form temp path; the encoder writes
        /// here before the copy.
        /// </summary>
        public string TempFilename { get; private set; }

        /// <summary>
        /// Set only once the temp file existed and was copied, so it stays unset if encoding
        /// produced no file.
        /// </summary>
        public string NewFilename { get; private set; }

        private readonly IApplicationPaths _applicationPaths;

        private readonly IEncoderSettings _encoderSettings;

        /// <summary>
        /// Both dependencies come from the service locator, so they must be registered before an
        /// instance is built.
        /// </summary>
        public AudioJoiner()
        {
            _applicationPaths = ServiceLocator.Instance.Resolve<IApplicationPaths>();
            _encoderSettings = ServiceLocator.Instance.Resolve<IEncoderSettings>();
        }

        /// <summary>
        /// The handle stored in Stream is replaced by the tempo stream when BPMs differ, so gain
        /// and seeking act on the final stream.
        /// </summary>
        public static void InitStreamEx(JoinTrack activeItem)
        {
            var mfhandle = Bass.BASS_StreamCreateFile(activeItem.Filename, 0, 0, BASSFlag.BASS_STREAM_DECODE);
            activeItem.Stream = mfhandle;

            if (activeItem.Bpm != activeItem.NewBpm)
            {
                double tempo = activeItem.NewBpm / activeItem.Bpm;
                double samplerate;
                // Example: Bpm 120 and NewBpm 240 give tempo 2 and a playback frequency of 88200
                // Hz.
                samplerate = 44100 * tempo;
                // BASS_FX_FREESOURCE frees the file stream along with the tempo stream, so
                // StopStream freeing Stream releases both.
                var tempoStream = BassFx.BASS_FX_TempoCreate(mfhandle, BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_FX_FREESOURCE);
                Bass.BASS_ChannelSetAttribute(tempoStream, BASSAttribute.BASS_ATTRIB_TEMPO_FREQ, (float)samplerate);
                activeItem.Stream = tempoStream;

                float originalTempo = 0;
                Un4seen.Bass.Bass.BASS_ChannelGetAttribute(tempoStream, Un4seen.Bass.BASSAttribute.BASS_ATTRIB_TEMPO_FREQ, ref originalTempo);
            }


            // A gain of zero adds no volume effect.
            if (activeItem.Gain != 0)
            {
                int fxHandle = Bass.BASS_ChannelSetFX(activeItem.Stream, BASSFXType.BASS_FX_BFX_VOLUME, 1);
                var fxVol = new BASS_BFX_VOLUME
                {
                    lChannel = 0,
                    fVolume =
                                    (float)Math.Pow(10, activeItem.Gain / 20)
                };
                Bass.BASS_FXSetParameters(fxHandle, fxVol);
            }

            // The start offset is a position in seconds.
            if (activeItem.StartOffsetAsDouble != 0)
            {
                double offset = activeItem.StartOffsetAsDouble;
                Bass.BASS_ChannelSetPosition(
                    activeItem.Stream, offset);
            }


        }

        /// <summary>
        /// Detaches the stream from the mixer before stopping and freeing it.
        /// </summary>
        public static void StopStream(JoinTrack track)
        {
            BassMix.BASS_Mixer_ChannelRemove(track.Stream);
            Bass.BASS_ChannelStop(track.Stream);
            Bass.BASS_StreamFree(track.Stream);
        }

        /// <summary>
        /// joinTracks must not be empty, because its first element is read before the loop;
        /// progressAction gets the 1-based track index and the total on every pass.
        /// </summary>
        public void JoinFilesBasic(List<JoinTrack> joinTracks, string destFile, ResultJoinTags tags, ConversionParameters conversionParameters, bool useNormalization, Action<int, int> progressAction)
        {
            IMAudioFile tagFile = AudioFileFactory.GetInstance(false);
            foreach (var joinTrack in joinTracks)
            {
                // Track gain takes precedence over album gain, and a zero value counts as absent.
                if (useNormalization)
                {
                    tagFile.LoadFile(joinTrack.Filename, false);
                    if (tagFile.TrackGain != 0)
                    {
                        joinTrack.Gain = tagFile.TrackGain;
                    }
                    else if (tagFile.AlbumGain != 0)
                    {
                        joinTrack.Gain = tagFile.AlbumGain;
                    }
                    else
                    {
                        joinTrack.Gain = 0;
                    }
                }
                else
                {
                    joinTrack.Gain = 0;
                }
            }

            string encFilename = $"{Guid.NewGuid()}{ConvertHelpers.FileExt(conversionParameters.ConversionMode)}";

            string tempPath;
            tempPath = FileSystemHelper.ShortFileName(_applicationPaths.TempPath);


            TempFilename = Path.Combine(tempPath, encFilename);

            var b = true;

            // create a mixer stream
            var encDecChan = BassMix.BASS_Mixer_StreamCreate(44100, 2, BASSFlag.BASS_STREAM_DECODE);
            // The encoder is set up only to get its command line; the BASS encoder started below
            // runs that command.
            var encoder = new ConvertFile(HeliumGlobal.Instance, _encoderSettings, ServiceLocator.Instance.Log).InitEncoder(0, TempFilename, conversionParameters, "");

            encoder.OutputFile = TempFilename;
            var commandline = encoder.EncoderCommandLine;


            const BASSEncode encFlags = BASSEncode.BASS_ENCODE_DEFAULT;


            // Every BASS_ChannelGetData call on the mixer pushes the decoded data through this
            // encoder.
            var encoderChan = BassEnc.BASS_Encode_Start(encDecChan, commandline, encFlags, null, IntPtr.Zero);

            var bNextChannel = true;
            var activeItem = joinTracks[0];
            var buffer = new byte[16384]; // local data buffer
            var idx = 0;
            while (b)
            {
                BassEnc.BASS_Encode_GetCount(encoderChan, BASSEncodeCount.BASS_ENCODE_COUNT_IN);
                progressAction?.Invoke(idx + 1, joinTracks.Count);
                // The previous track's stream is freed before the next one is opened and added.
                if (bNextChannel)
                {
                    if (idx > 0)
                    {
                        StopStream(joinTracks[idx - 1]);
                    }
                    InitStreamEx(activeItem);
                    BassMix.BASS_Mixer_StreamAddChannel(encDecChan, activeItem.Stream, 0);
                    bNextChannel = false;
                }
                // No bytes (0, or -1 when the mixer gives none at all) means the current source ran
                // out before its end offset. The next iteration then moves to the next track.
                if (Bass.BASS_ChannelGetData(encDecChan, buffer, buffer.Length) <= 0)
                {
                    bNextChannel = true;

                    idx++;
                    if (idx == joinTracks.Count) { break; }
                    activeItem = joinTracks[idx];
                    continue;
                }
                // Position is read on the active track's stream, not on the mixer, so it is
                // compared with that track's own end offset.
                var pos = Bass.BASS_ChannelGetPosition(activeItem.Stream);
                var sec = Bass.BASS_ChannelBytes2Seconds(activeItem.Stream, pos);
                // The last track reaching its end offset ends the join with no further data
                // pulled.
                if (idx == joinTracks.Count - 1 && sec >= activeItem.EndOffsetAsDouble)
                {
                    break;
                }
                // Example: EndOffset 30.0 and a position of 30.1 s switch to the next track on the
                // next pass.
                if (sec >= activeItem.EndOffsetAsDouble)
                {
                    bNextChannel = true;

                    idx++;
                    if (idx == joinTracks.Count) { break; }
                    activeItem = joinTracks[idx];
                }
            }

            // Stopping the encoder closes its output before the file is tagged and copied.
            if (encoderChan != 0)
            {
                BassEnc.BASS_Encode_Stop(encoderChan);
            }

            Bass.BASS_StreamFree(encDecChan);


            // Tags are written to the temp file before the copy, so the destination gets them.
            ApplyTags(TempFilename, tags);

            if (!File.Exists(TempFilename))
            {
                return;
            }

            File.Copy(TempFilename, destFile, true);
            NewFilename = destFile;

            // A failed delete is ignored and leaves the temp file in place.
            try
            {
                File.Delete(TempFilename);
            }
            catch { }
        }


        /// <summary>
        /// Fills a fresh tag object and saves its ID3v2 and ID3v1 caches to GUID-named files. It
        /// then loads the target file and writes those caches into it.
        /// </summary>
        private static void ApplyTags(string filename, ResultJoinTags tags)
        {
            if (!File.Exists(filename))
            {
                return;
            }

            var iaf = AudioFileFactory.GetInstance(false);

            iaf.SetAlbum(tags.Album);
            iaf.SetArtist(tags.Artist);
            iaf.SetTitle(tags.Title);
            iaf.SetGenre(tags.Genre);
            // The release date is always the current year; a Total of -1 is set alongside the
            // track number.
            iaf.SetReleaseDate(new ZalreLia.Abstractions.Structs.ImDate(DateTime.Now.Year));
            var trackNumber = new ZalreLia.Abstractions.Structs.ImTrackNumber
            {
                Current = tags.TrackNumber,
                Total = -1
            };
            iaf.SetTrack(trackNumber);

            // The paths are built by plain concatenation, so TempPath must end with a separator
            // for them to be inside it.
            var dir = HeliumGlobal.Instance.TempPath;
            var guid = Guid.NewGuid();
            var id32Filename = $"{dir}{guid}.id32";
            var id31Filename = $"{dir}{guid}.id31";
            var apeFilename = $"{dir}{guid}.ape";
            iaf.SaveId3V2CacheAsFile(id32Filename, false);
            iaf.SaveId3V1CacheAsFile(id31Filename, true);

            iaf.LoadFile(filename, false);

            try
            {
                // A write failure is swallowed, and the cache files are still deleted afterward.
                iaf.WriteTagsToFile(filename, id32Filename, id31Filename, string.Empty, false);
            }
            catch
            {
            }


            File.Delete(id32Filename);
            File.Delete(id31Filename);
            File.Delete(apeFilename);
        }
    }


}
