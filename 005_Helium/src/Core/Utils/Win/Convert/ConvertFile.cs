/*
 * Converts audio files between formats, rips CD tracks and applies ReplayGain-style gain by
 * driving BASS decoding streams into BASS encoder objects or external command-line tools. The
 * entry points PerformConvertFile, PerformSplitFileEx and the two rip methods each open a BASS
 * decoding stream and call InitEncoder to attach an encoder that writes to a temporary file. They
 * then pull decoded data in a loop, which feeds the attached encoder, and free the streams.
 * InitEncoder and its Create helpers also set the shared NewFilename and TempFilename properties,
 * so callers read them after conversion. The static gain methods are independent and run a tool
 * chosen by file extension through ExecCommand.
 */
using System.Text;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Cd;
using Un4seen.Bass.AddOn.Enc;
using Un4seen.Bass.AddOn.Mix;
using Un4seen.Bass.Misc;
// ReSharper disable UnusedMember.Global

namespace Helium.Core.Utils.Win.Convert
{
    public class ConvertFile : IConvertFile
    {
        private readonly IApplicationPaths _applicationPaths;
        private readonly IEncoderSettings _encoderSettings;
        private readonly IImLog _logger;
        /// <summary>
        /// Bytes in one CD audio frame (sector) under the CD-DA standard; FramesToBytes turns TOC
        /// frame counts into byte lengths with it.
        /// </summary>
        private const int BYTES_PER_FRAME = 2352;

        public ConvertFile(IApplicationPaths applicationPaths, IEncoderSettings encoderSettings, IImLog logger)
        {
            _applicationPaths = applicationPaths;
            _encoderSettings = encoderSettings;
            _logger = logger;
        }

        /// <summary>
        /// Optional; every progress call uses ?. so a null updater just disables progress
        /// reporting.
        /// </summary>
        public IProgressUpdater ProgressUpdater { get; set; }

        /// <summary>
        /// Optional; when set, the read loops check its token once per chunk and throw
        /// OperationCanceledException on cancellation.
        /// </summary>
        public ICancellation Cancellation { get; set; }

        /// <summary>
        /// Written by each Create*Encoder helper as the source path with the target extension, so
        /// it reflects the most recent InitEncoder call.
        /// </summary>
        public string NewFilename { get; private set; }

        /// <summary>
        /// Holds the temp output path chosen by InitEncoder, or the override name
        /// PerformConvertFile receives.
        /// </summary>
        public string TempFilename { get; private set; }

        /// <summary>
        /// A custom gain tool is used only when its path is non-empty and the file exists;
        /// otherwise the built-in tools under Encoders are used.
        /// </summary>
        private static bool CustomGainArgs(ICustomGainSettings gainSettings)
        {
            return !string.IsNullOrEmpty(gainSettings.CustomGainApp) && File.Exists(gainSettings.CustomGainApp);
        }
        /// <summary>
        /// Applies per-track gain to one file by running an external tool; failures, including a
        /// non-zero exit code, are logged as warnings and never rethrown.
        /// </summary>
        public static void ApplyTrackGain(string filename, ICustomGainSettings gainSettings, IImLog log)
        {
            var ext = Path.GetExtension(filename).ToLowerInvariant();
            var encodersPath = AppDomain.CurrentDomain.BaseDirectory + "Encoders";
            string exe;
            var arguments = new StringBuilder();
            if (CustomGainArgs(gainSettings))
            {
                exe = gainSettings.CustomGainApp;
                // Spaces on both sides keep the custom arguments apart from the executable and
                // from the quoted file name appended below.
                arguments.Append(' ');
                arguments.Append(gainSettings.CustomGainArgsTrack);
                arguments.Append(' ');
            }
            else
            {
                // The built-in tool is picked from the lower-cased extension, so ".MP3" and ".mp3"
                // choose the same tool.
                var (gainApp, gainArgs) = InternalGetTrackGainParameters(ext, encodersPath);
                exe = gainApp;
                arguments.Append(gainArgs);
            }
            // The path is quoted so names with spaces stay a single argument.
            arguments.Append($"\"{FileSystemHelper.ShortFileName(filename)}\"");
            try
            {
                ExecCommand(exe, arguments.ToString(), log);
            }
            catch (Exception ex)
            {
                log.Warning("Error in ApplyTrackGain: " + ex.Message);
            }
        }

        /// <summary>
        /// Maps an extension to a bundled gain tool and its track-mode arguments; an unlisted
        /// extension returns two empty strings, and starting a process with an empty file name then
        /// fails and is caught by the caller.
        /// </summary>
        private static (string, string) InternalGetTrackGainParameters(string ext, string encodersPath)
        {
            var gainApp = string.Empty;
            var gainArgs = string.Empty;
            switch (ext)
            {
                case ".mp3":
                    gainApp = FileSystemHelper.IncludeTrailingBackslash(encodersPath) + "mp3gain.exe";
                    gainArgs = " /s r ";
                    break;
                case ".flac":
                    gainApp = FileSystemHelper.IncludeTrailingBackslash(encodersPath) + "metaflac.exe";
                    gainArgs = " --add-replay-gain ";
                    break;
                case ".ogg":
                    gainApp = FileSystemHelper.IncludeTrailingBackslash(encodersPath) + "VorbisGain.exe";
                    gainArgs = " ";
                    break;
                case ".wv":
                    gainApp = FileSystemHelper.IncludeTrailingBackslash(encodersPath) + "wvgain.exe";
                    gainArgs = " ";
                    break;
            }

            return (gainApp, gainArgs);
        }

        /// <summary>
        /// Applies album gain across several files in one tool run; a null or empty list returns
        /// without doing anything.
        /// </summary>
        public static void ApplyAlbumGain(List<string> files, ICustomGainSettings gainSettings, IImLog log)
        {
            if (files == null || files.Count == 0) return;
            // The tool is chosen from the first file's extension only, so the list is expected to
            // share one format.
            var ext = Path.GetExtension(files[0]).ToLowerInvariant();
            var encodersPath = AppDomain.CurrentDomain.BaseDirectory + "Encoders";
            string exe;
            var arguments = new StringBuilder();
            if (CustomGainArgs(gainSettings))
            {
                exe = gainSettings.CustomGainApp;
                arguments.Append(' ');
                arguments.Append(gainSettings.CustomGainArgsAlbum);
                arguments.Append(' ');
            }
            else
            {
                var (gainApp, gainArgs) = InternalGetAlbumGainParameters(ext, encodersPath);
                exe = gainApp;
                arguments.Append(gainArgs);
            }
            // Each file is appended quoted and followed by a space, e.g. two files give "a.flac"
            // "b.flac" after the tool arguments.
            foreach (var filename in files)
                arguments.Append($"\"{FileSystemHelper.ShortFileName(filename)}\" ");
            try
            {
                ExecCommand(exe, arguments.ToString(), log);
            }
            catch (Exception e)
            {
                log.Warning("Could not calculate gain: " + e.Message);
            }
        }

        /// <summary>
        /// Same mapping as the track version except Ogg and WavPack get " -a " to request album
        /// mode; MP3 and FLAC use the same arguments in both modes.
        /// </summary>
        private static (string, string) InternalGetAlbumGainParameters(string ext, string encodersPath)
        {
            var gainApp = string.Empty;
            var gainArgs = string.Empty;

            switch (ext)
            {
                case ".mp3":
                    gainApp = FileSystemHelper.IncludeTrailingBackslash(encodersPath) + "mp3gain.exe";
                    gainArgs = " /s r ";
                    break;
                case ".flac":
                    gainApp = FileSystemHelper.IncludeTrailingBackslash(encodersPath) + "metaflac.exe";
                    gainArgs = " --add-replay-gain ";
                    break;
                case ".ogg":
                    gainApp = FileSystemHelper.IncludeTrailingBackslash(encodersPath) + "VorbisGain.exe";
                    gainArgs = " -a ";
                    break;
                case ".wv":
                    gainApp = FileSystemHelper.IncludeTrailingBackslash(encodersPath) + "wvgain.exe";
                    gainArgs = " -a ";
                    break;
            }

            return (gainApp, gainArgs);
        }

        /// <summary>
        /// Single-file album-gain variant; unlike the other two gain methods it quotes the path as
        /// given instead of passing it through ShortFileName.
        /// </summary>
        public static void ApplyAlbumGain(string filename, ICustomGainSettings gainSettings, IImLog log)
        {
            var ext = Path.GetExtension(filename).ToLowerInvariant();
            var encodersPath = AppDomain.CurrentDomain.BaseDirectory + "Encoders";
            string exe;
            var arguments = new StringBuilder();
            if (CustomGainArgs(gainSettings))
            {
                exe = gainSettings.CustomGainApp;
                arguments.Append(' ');
                arguments.Append(gainSettings.CustomGainArgsAlbum);
                arguments.Append(' ');
            }
            else
            {
                var (gainApp, gainArgs) = InternalGetAlbumGainParameters(ext, encodersPath);
                exe = gainApp;
                arguments.Append(gainArgs);
            }
            arguments.Append($"\"{filename}\"");
            try
            {
                ExecCommand(exe, arguments.ToString(), log);
            }
            catch (Exception e)
            {
                log.Warning("Could not calculate gain: " + e.Message);
            }
        }

        /// <summary>
        /// Runs a tool hidden, captures both output streams and returns their combined text; a
        /// non-zero exit code throws, which every gain caller catches.
        /// </summary>
        private static string ExecCommand(string filename, string arguments, IImLog log)
        {
            log.Info($"execute: {filename}, arguments: {arguments}");

            var process = new System.Diagnostics.Process();
            var startInfo = new System.Diagnostics.ProcessStartInfo(filename)
            {
                Arguments = arguments,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };

            process.StartInfo = startInfo;
            process.Start();

            // Both pipes are drained concurrently before WaitForExit; a tool that fills one pipe's
            // buffer while nobody reads it would otherwise block and never exit.
            var outReader = process.StandardOutput.ReadToEndAsync();
            var errReader = process.StandardError.ReadToEndAsync();

            Task.WaitAll(outReader, errReader);

            process.WaitForExit();
            if (process.ExitCode != 0)
                throw new Exception($"Command {startInfo.FileName} returned exit code {process.ExitCode}");

            string gainResult;
            try
            {
                // The result is stdout followed by stderr, each ending in a line break.
                var sb = new StringBuilder();
                sb.AppendLine(outReader.Result);
                sb.AppendLine(errReader.Result);
                gainResult = sb.ToString();
            }
            catch
            {
                gainResult = string.Empty;
            }

            log.Info("Gain result: " + gainResult);
            return gainResult;
        }

        /// <summary>
        /// Pure mapping from conversion mode to the output path; e.g. "C:\a\song.flac" with MP3
        /// becomes "C:\a\song.mp3", and an unlisted mode returns an empty string.
        /// </summary>
        public static string GetNewFilename(string source, ConversionParameters parameters)
        {
            switch (parameters.ConversionMode)
            {
                case ConversionModes.Wave:
                    return Path.ChangeExtension(source, ".wav");
                case ConversionModes.MP3:
                    return Path.ChangeExtension(source, ".mp3");
                case ConversionModes.WMA:
                    return Path.ChangeExtension(source, ".wma");
                case ConversionModes.FLAC:
                    return Path.ChangeExtension(source, ".flac");
                case ConversionModes.Ogg:
                    return Path.ChangeExtension(source, ".ogg");
                case ConversionModes.Opus:
                    return Path.ChangeExtension(source, ".opus");
                case ConversionModes.WavPack:
                    return Path.ChangeExtension(source, ".wv");
                case ConversionModes.AIFF:
                    return Path.ChangeExtension(source, ".aiff");
                case ConversionModes.AAC:
                case ConversionModes.M4A:
                case ConversionModes.MP4:
                    var newExt = InternalGetNewExtensionForMpeg4(parameters);
                    return Path.ChangeExtension(source, newExt);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Only the three MPEG-4 modes reach here from GetNewFilename, so the empty default is not
        /// hit on that path.
        /// </summary>
        private static string InternalGetNewExtensionForMpeg4(ConversionParameters parameters)
        {
            return parameters.ConversionMode switch
            {
                ConversionModes.AAC => ".aac",
                ConversionModes.M4A => ".m4a",
                ConversionModes.MP4 => ".mp4",
                _ => string.Empty
            };
        }

        /// <summary>
        /// Builds and configures the encoder for the requested mode on the given BASS channel and
        /// records where it will write; the encoder is returned unstarted and an unknown mode
        /// returns null.
        /// </summary>
        public BaseEncoder InitEncoder(int stream, string source, IConversionParameters parameters, string overrideFilename = "")
        {
            string localTemp;
            // Path precedence: a non-empty overrideFilename wins, then parameters.StrictTempName,
            // otherwise a fresh GUID name with the mode's extension in the temp folder.
            if (string.IsNullOrEmpty(overrideFilename))
            {
                var tempFilename = $"{Guid.NewGuid()}{ConvertHelpers.FileExt(parameters.ConversionMode)}";
                localTemp = Path.Combine(FileSystemHelper.ShortFileName(_applicationPaths.TempPath), tempFilename);
                if (!string.IsNullOrEmpty(parameters.StrictTempName))
                    localTemp = parameters.StrictTempName;
            }
            else
            {
                localTemp = overrideFilename;
            }
            TempFilename = localTemp;
            _logger.Debug("**** INIT ENCODER: " + source + ", tmp:" + localTemp);

            var encodersPath = AppDomain.CurrentDomain.BaseDirectory + "Encoders";

            return parameters.ConversionMode switch
            {
                ConversionModes.AIFF => CreateAiffEncoder(stream, source, localTemp),
                ConversionModes.Wave => CreateWaveEncoder(stream, source, localTemp),
                ConversionModes.MP3 => CreateMp3Encoder(stream, source, parameters, encodersPath, localTemp),
                ConversionModes.WMA => CreateWmaEncoder(stream, source, localTemp),
                ConversionModes.FLAC => CreateFlacEncoder(stream, source, encodersPath, localTemp),
                ConversionModes.Ogg => CreateOggEncoder(stream, source, encodersPath, localTemp),
                ConversionModes.Opus => CreateOpusEncoder(stream, source, localTemp),
                ConversionModes.WavPack => CreateWavPackEncoder(stream, source, encodersPath, localTemp),
                ConversionModes.AAC or ConversionModes.M4A or ConversionModes.MP4 =>
                    CreateAacEncoder(stream, source, parameters, encodersPath, localTemp),
                _ => null
            };
        }

        private EncoderFAAC CreateAacEncoder(int stream, string source, IConversionParameters parameters, string encodersPath,
            string localTemp)
        {
            // Quality mode makes FAAC use the quality value rather than a bitrate.
            var aac = new EncoderFAAC(stream)
            {
                EncoderDirectory = encodersPath,
                FAAC_UseQualityMode = true
            };
            // This value is replaced in the switch below by the remapped quality for all three
            // MPEG-4 modes.
            aac.FAAC_Quality = parameters.ConversionMode switch
            {
                ConversionModes.AAC => _encoderSettings.AACQuality,
                ConversionModes.M4A => _encoderSettings.M4AQuality,
                ConversionModes.MP4 => _encoderSettings.Mp4Quality,
                _ => aac.FAAC_Quality
            };
            aac.InputFile = null;
            string ext;
            switch (parameters.ConversionMode)
            {
                case ConversionModes.AAC:
                    // Only plain AAC turns off MP4 wrapping; M4A and MP4 keep the encoder's own
                    // wrap setting.
                    aac.FAAC_Quality = _encoderSettings.RemappedAacQuality(_encoderSettings.AACQuality);
                    aac.FAAC_WrapMP4 = false;
                    ext = ".aac";
                    break;
                case ConversionModes.M4A:
                    aac.FAAC_Quality = _encoderSettings.RemappedAacQuality(_encoderSettings.M4AQuality);
                    ext = ".m4a";
                    break;
                case ConversionModes.MP4:
                    aac.FAAC_Quality = _encoderSettings.RemappedAacQuality(_encoderSettings.Mp4Quality);
                    ext = ".mp4";
                    break;
                default:
                    ext = string.Empty;
                    break;
            }

            // With an unexpected mode ext is empty, and ChangeExtension then drops the source's
            // extension.
            NewFilename = Path.ChangeExtension(source, ext);
            aac.OutputFile = localTemp;

            _ = aac.EncoderCommandLine;

            return aac;
        }

        private EncoderWavPack CreateWavPackEncoder(int stream, string source, string encodersPath, string localTemp)
        {
            // WavPack quality and speed come directly from the shared encoder settings.
            var wv = new EncoderWavPack(stream)
            {
                EncoderDirectory = encodersPath,
                WV_HighQuality = _encoderSettings.WavPackHighQuality,
                WV_FastMode = _encoderSettings.WavPackFastMode,
                InputFile = null
            };
            NewFilename = Path.ChangeExtension(source, ".wv");
            wv.OutputFile = localTemp;
            return wv;
        }

        private EncoderOGG CreateOggEncoder(int stream, string source, string encodersPath, string localTemp)
        {
            var ogg = new EncoderOGG(stream)
            {
                EncoderDirectory = encodersPath,
                OGG_Quality = _encoderSettings.OggCompression,
                OGG_UseQualityMode = true,
                InputFile = null
            };
            NewFilename = Path.ChangeExtension(source, ".ogg");
            ogg.OutputFile = localTemp;
            return ogg;
        }

        private EncoderBassEnc_Opus CreateOpusEncoder(int stream, string source, string localTemp)
        {
            // OpusMode setting 1 selects constrained VBR, 2 hard CBR, and any other value plain
            // VBR.
            var opus = new EncoderBassEnc_Opus(stream)
            {
                OPUS_Bitrate = _encoderSettings.OpusBitrateActual,
                OPUS_Mode = _encoderSettings.OpusMode switch
                {
                    1 => EncoderBassEnc_Opus.OPUSMode.CVBR,
                    2 => EncoderBassEnc_Opus.OPUSMode.HardCBR,
                    _ => EncoderBassEnc_Opus.OPUSMode.VBR
                },
                InputFile = null
            };
            NewFilename = Path.ChangeExtension(source, ".opus");
            opus.OutputFile = localTemp;
            return opus;
        }

        private EncoderFLAC CreateFlacEncoder(int stream, string source, string encodersPath, string localTemp)
        {
            var flac = new EncoderFLAC(stream)
            {
                EncoderDirectory = encodersPath,
                InputFile = null
            };
            NewFilename = Path.ChangeExtension(source, ".flac");
            flac.OutputFile = localTemp;
            // Compression level is set after the output file and before the command line is read,
            // so the command line includes it.
            flac.FLAC_CompressionLevel = _encoderSettings.FlacCompression;
            _ = flac.EncoderCommandLine;
            return flac;
        }
        private EncoderWMA CreateWmaEncoder(int stream, string source, string localTemp)
        {
            // VBR is on only when constant bitrate is off; both bitrate and VBR quality are always
            // assigned and the encoder uses whichever the VBR flag selects.
            var wma = new EncoderWMA(stream)
            {
                WMA_UseVBR = !_encoderSettings.WmaUseConstantBitrate,
                WMA_Bitrate = _encoderSettings.WmaConstantBitrateActual,
                WMA_VBRQuality = _encoderSettings.WmaVbrActual,
                InputFile = null
            };
            NewFilename = Path.ChangeExtension(source, ".wma");
            wma.OutputFile = localTemp;
            return wma;
        }

        private EncoderLAME CreateMp3Encoder(int stream, string source, IConversionParameters parameters, string encodersPath,
            string localTemp)
        {
            var lame = new EncoderLAME(stream)
            {
                EncoderDirectory = encodersPath,
                InputFile = null
            };
            NewFilename = Path.ChangeExtension(source, ".mp3");
            lame.OutputFile = localTemp;

            // Forced mode ignores the user's bitrate settings and fixes 128 kbps CBR.
            if (parameters.ForcedMp3Mode)
            {
                // lowest quality
                lame.LAME_Mode = EncoderLAME.LAMEMode.Default;
                lame.LAME_Quality = EncoderLAME.LAMEQuality.Standard;
                lame.LAME_Bitrate = 128;
            }
            else
            {
                lame.LAME_Mode = EncoderLAME.LAMEMode.Default;
                lame.LAME_Quality = EncoderLAME.LAMEQuality.Standard;
                lame.LAME_Bitrate = _encoderSettings.Mp3ConstantBitrateActual;

                // In normal mode the constant bitrate is always assigned, and VBR is switched on
                // only when constant bitrate is disabled; the stored integer is cast directly to
                // the LAME VBR quality enum.
                if (!_encoderSettings.Mp3UseConstantBitrate)
                {
                    lame.LAME_UseVBR = true;
                    lame.LAME_VBRQuality =  (EncoderLAME.LAMEVBRQuality)_encoderSettings.Mp3VbrQuality;
                }
            }
            // Runs for both branches, so the stereo setting overrides the Default mode set above;
            // values 0 to 3 map to Default, Stereo, JointStereo and Mono, and anything else keeps
            // the current mode.
            lame.LAME_Mode = _encoderSettings.Mp3StereoMode switch
            {
                0 => EncoderLAME.LAMEMode.Default,
                1 => EncoderLAME.LAMEMode.Stereo,
                2 => EncoderLAME.LAMEMode.JointStereo,
                3 => EncoderLAME.LAMEMode.Mono,
                _ => lame.LAME_Mode
            };

            return lame;
        }

        private EncoderWAV CreateWaveEncoder(int stream, string source, string localTemp)
        {
            var wav = new EncoderWAV(stream)
            {
                InputFile = null
            };
            NewFilename = Path.ChangeExtension(source, ".wav");
            wav.OutputFile = localTemp;
            return wav;
        }
        private EncoderAIFF CreateAiffEncoder(int stream, string source, string localTemp)
        {
            var aiff = new EncoderAIFF(stream)
            {
                InputFile = null
            };
            NewFilename = Path.ChangeExtension(source, ".aiff");
            aiff.OutputFile = localTemp;
            return aiff;
        }

        /// <summary>
        /// Starts the encoder on the CD stream and pulls up to fileLength bytes through
        /// BASS_ChannelGetData, which passes each decoded chunk to the attached encoder, reporting
        /// progress and stopping the encoder even on cancellation or exceptions.
        /// </summary>
        private void PerformEncoding(BaseEncoder encoder, int stream, long fileLength, int totalSteps, int currentStep, int chunkSize = 0)
        {
           _logger.Info($"Encoding using chunkSize: {chunkSize}");
            encoder.Start((ENCODEPROC)null, IntPtr.Zero, false);
            // Default chunk is 20000 bytes; a positive chunkSize replaces it.
            var buffer = new byte[20000];
            if (chunkSize > 0)
                buffer = new byte[chunkSize];
            long position = 0;
            int progressPercentage = -1;
            // retryCount counts consecutive failed reads, both errors and zero-byte reads, and is
            // reset after any successful read; the tenth consecutive failure ends the loop.
            const int maxRetries = 10;
            int retryCount = 0;
            try
            {
                while (position < fileLength)
                {
                    Cancellation?.GetCancellationToken.ThrowIfCancellationRequested();
                    // Never asks for more than remains, e.g. 15000 left with a 65535-byte buffer
                    // requests 15000.
                    var expectedBytes = (int)Math.Min(buffer.Length, fileLength - position);
                    var bytesRead = Bass.BASS_ChannelGetData(stream, buffer, expectedBytes);
                    if (bytesRead < 0)
                    {
                        var err = Bass.BASS_ErrorGetCode();
                        // End of stream stops reading at once; the shortfall check after the loop
                        // still logs if fileLength was not reached.
                        if (err == BASSError.BASS_ERROR_ENDED)
                            break;
                       
                        // Only NOTAVAIL and UNKNOWN are treated as transient and retried after a
                        // 100 ms pause; any other error code ends the loop.
                        if (err == BASSError.BASS_ERROR_NOTAVAIL || err == BASSError.BASS_ERROR_UNKNOWN)
                        {
                            retryCount++;
                            if (retryCount >= maxRetries)
                                break;
                            _logger.Warning($"PerformEncoding: Retrying after error (attempt{retryCount}/{maxRetries})");
                            Thread.Sleep(100);
                            continue;
                        }
                        break;
                    }
                    if (bytesRead == 0)
                    {
                        retryCount++;
                        if (retryCount < maxRetries)
                        {
                            _logger.Warning($"PerformEncoding: Zero bytes read (attempt {retryCount}/{maxRetries}), waiting...");
                            Thread.Sleep(100);
                            continue;
                        }
                        _logger.Warning($"PerformEncoding: Too many zero reads, stopping at {position}/{fileLength} bytes");
                        break;
                    }
                    retryCount = 0;
                    position += bytesRead;
                    // Truncated percentage, e.g. 1,500,000 of 4,000,000 bytes gives 37; the UI is
                    // updated only when the whole-number value changes.
                    var percentage = (int)Math.Truncate(((double)position / fileLength) * 100.0);
                    if (percentage != progressPercentage)
                    {
                        progressPercentage = percentage;
                        ProgressUpdater?.UpdateUiMultipleSteps(progressPercentage, totalSteps, currentStep, 0, 0);
                    }
                }
                // An early stop is only logged; the method still returns normally and the partly
                // written file remains.
                if (position < fileLength)
                {
                    _logger.Warning($"PerformEncoding: Incomplete rip - got {position}/{fileLength} bytes ({(position * 100.0 / fileLength):F1}%)");
                }
            }
            finally
            {
                encoder.Stop();
            }
        }
        /// <summary>
        /// Pumps an externally encoded channel until BASS_ChannelGetData returns a negative value,
        /// which happens at end of stream or on an error, reporting progress from the channel's
        /// byte position.
        /// </summary>
        private void PerformEncodingX(int stream, long fileLength, int totalSteps, int currentStep)
        {
            var buffer = new byte[65536];
            var lastProgress = -1;

            do
            {
                Cancellation?.GetCancellationToken.ThrowIfCancellationRequested();
                var pos = Bass.BASS_ChannelGetPosition(stream, BASSMode.BASS_POS_BYTE);
                var percentage = (int)Math.Truncate((pos / (double)fileLength) * 100.0);

                if (lastProgress != percentage)
                {
                    lastProgress = percentage;
                    ProgressUpdater?.UpdateUiMultipleSteps(lastProgress * 2, totalSteps, currentStep, 0, 0);
                }
            } while (Bass.BASS_ChannelGetData(stream, buffer, buffer.Length) >= 0);
        }

        /// <summary>
        /// Converts one file to the requested format; a missing file or a BASS setup failure is
        /// logged and returns, and every exception is caught here, logged with the phase number,
        /// and the BASS handles freed.
        /// </summary>
        public void PerformConvertFile(string source, ConversionParameters parameters, string overrideTempName = "")
        {
            if (string.IsNullOrEmpty(source)) return;
            if (!File.Exists(source))
            {
                _logger.Warning("PerformConvertFile: " + source + " does not exists");
                return;
            }

            int mixer = 0;
            int stream = 0;
            // phase tracks how far the conversion got and appears only in the error log message.
            var phase = 0;
            try
            {
                TempFilename = overrideTempName;
                // Wave output takes a separate path that writes straight to the temp name and
                // skips the mixer and external encoder setup.
                if (parameters.ConversionMode == ConversionModes.Wave)
                {
                    InternalConvertToWave(source, parameters, overrideTempName);
                    return;
                }
                phase = 1;
                var (mixer1, stream1, errorCode, fileLength) = InternalSetupBass(source, overrideTempName);
                // InternalSetupBass signals any failed step with -1 in its first value and a step
                // number in errorCode.
                if (mixer1 == -1)
                {
                    _logger.Warning($"Error initializing BASS: {errorCode}");
                    return;
                }
                mixer = mixer1;
                stream = stream1;
                var length = fileLength;
                
                phase = 2;
                // The encoder object is created here mainly to obtain its command line; only the
                // WMA and Opus branches use the object itself for encoding.
                var encoder = InitEncoder(stream, source, parameters, overrideTempName);
                var syntax = encoder.EncoderCommandLine;
                encoder.Stop();
                phase = 3;
                _logger.Debug($"{syntax} tmp: {overrideTempName}");
                // Removes this exact option substring from the command line before it is passed to
                // BASS_Encode_Start; a command line without it is left unchanged.
                syntax = syntax.Replace(" -r -s 44.1 --bitwidth 16", "");

                switch (parameters.ConversionMode)
                {
                    case ConversionModes.Wave:
                        phase = 4;
                        InternalPerformConvertGeneric(encoder, mixer, stream);

                        break;
                    case ConversionModes.WMA:
                        phase = 5;
                        InternalPerformConvertGeneric(encoder, mixer, stream);
                        encoder.Stop();
                        break;
                    case ConversionModes.Opus:
                        phase = 5;
                        InternalPerformConvertGeneric(encoder, mixer, stream);
                        encoder.Stop();
                        break;
                    case var _:
                        phase = 6;
                        // FLAC from a .wav or .wave source is flagged so the external encoder is
                        // started without a header being sent.
                        var sourceExtension = Path.GetExtension(source).ToLowerInvariant();
                        var sourceIsWav = sourceExtension is ".wav" or ".wave";
                        var targetIsFlac = parameters.ConversionMode == ConversionModes.FLAC;
                        var sourceIsWavAndTargetIsFlac = sourceIsWav && targetIsFlac;
                        InternalPerformConvert(syntax, length, stream, sourceIsWavAndTargetIsFlac, parameters);
                        break;
                }

                phase = 7;
                Bass.BASS_StreamFree(stream);
                Bass.BASS_StreamFree(mixer);

            }
            catch (OperationCanceledException)
            {
                _logger.Info("Conversion cancelled");
                Bass.BASS_StreamFree(stream);
                Bass.BASS_StreamFree(mixer);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.InnerException != null
                        ? $"Error while converting file(1). Msg:{ex.Message}. Phase: {phase}\nInner:{ex.InnerException.Message}\nSt: {ex.InnerException.StackTrace}"
                        : $"Error while converting file(2). Msg:{ex.Message}. Phase: {phase}",
                    ex, false);
                Bass.BASS_StreamFree(stream);
                Bass.BASS_StreamFree(mixer);
            }
        }

        /// <summary>
        /// Decodes the source as floating-point samples and writes a WAV file, optionally with
        /// 16-bit samples, reading until the decoding channel stops reporting playing.
        /// </summary>
        private void InternalConvertToWave(string source, ConversionParameters parameters, string overrideTempName)
        {
            var stream = Bass.BASS_StreamCreateFile(source, 0, 0, BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_SAMPLE_FLOAT);
            var wav = new EncoderWAV(stream);
            if (_encoderSettings.WaveForce16Bit)
                wav.WAV_BitsPerSample = 16;
            wav.InputFile = null;
            // The override name wins; otherwise StrictTempName is used, so one of them must be set
            // for a WAV output path.
            wav.OutputFile = string.IsNullOrEmpty(overrideTempName) ? parameters.StrictTempName : overrideTempName;
            wav.Start((ENCODEPROC)null, IntPtr.Zero, false);
            var buffer = new byte[65536];
            while (Bass.BASS_ChannelIsActive(stream) == BASSActive.BASS_ACTIVE_PLAYING)
                   Bass.BASS_ChannelGetData(stream, buffer, buffer.Length);
            wav.Stop();
            Bass.BASS_StreamFree(stream);
        }

        /// <summary>
        /// Opens the source as a float decoding stream and plugs it into a stereo decoding mixer at
        /// the source's sample rate; each BASS call is checked, and errorCode records the failing
        /// step (0 stream, 1 length, 2 info, 3 mixer, 4 add channel, 5 success).
        /// </summary>
        private (int, int, int, long) InternalSetupBass(string source, string overrideTempName)
        {
            var errorCode = 0;
            _logger.Debug("Init conversion with file: " + source + " tempname: " + overrideTempName);
            var stream = 
            Bass.BASS_StreamCreateFile(source, 0, 0, BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_SAMPLE_FLOAT);
            if (Bass.BASS_ErrorGetCode() != BASSError.BASS_OK)
            {
                _logger.Warning("Could not init stream");
                return (-1, -1, errorCode, 0);
            }

            errorCode = 1;
            var fileLength = Bass.BASS_ChannelGetLength(stream);
            if (Bass.BASS_ErrorGetCode() != BASSError.BASS_OK)
            {
                _logger.Warning("Could not get length");
                return (-1, -1, errorCode, 0);
            }

            errorCode = 2;
            BASS_CHANNELINFO info = Bass.BASS_ChannelGetInfo(stream);
            if (Bass.BASS_ErrorGetCode() != BASSError.BASS_OK)
            {
                _logger.Warning("Could not get channel info");
                return (-1, -1, errorCode, 0);
            }

            errorCode = 3;
            // BASS_MIXER_END makes the mixer end when its source ends, so read loops on it
            // terminate.
            var mixer = BassMix.BASS_Mixer_StreamCreate(info.freq, 2,
                BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_MIXER_END);
            if (Bass.BASS_ErrorGetCode() != BASSError.BASS_OK)
            {
                _logger.Warning("Could not create mixer");
                return (-1, -1, errorCode, 0);
            }

            errorCode = 4;
            // BASS_MIXER_DOWNMIX lets a source with more or fewer channels be mixed into the
            // mixer's two channels.
            BassMix.BASS_Mixer_StreamAddChannel(mixer, stream, BASSFlag.BASS_MIXER_DOWNMIX);
            if (Bass.BASS_ErrorGetCode() != BASSError.BASS_OK)
            {
                _logger.Warning("Could not connect mixer");
                return (-1, -1, errorCode, 0);
            }

            errorCode = 5;
            return (stream, mixer, errorCode, fileLength);
        }

        /// <summary>
        /// Starts the encoder without a callback and reads chunks from the second channel handle
        /// while the first channel handle reports playing; the caller stops the encoder afterwards.
        /// </summary>
        private static void InternalPerformConvertGeneric(BaseEncoder encoder, int stream, int mixer)
        {
            encoder.Start(null, IntPtr.Zero, false);
            var buf = new byte[65536];
            while (Bass.BASS_ChannelIsActive(stream) == BASSActive.BASS_ACTIVE_PLAYING)
                 Bass.BASS_ChannelGetData(mixer, buf, buf.Length);
        }

        /// <summary>
        /// Starts an external command-line encoder on the channel through BASSenc and then pumps it
        /// with PerformEncodingX; a setup error is logged and nothing is encoded.
        /// </summary>
        private void InternalPerformConvert(string cmdLine, long fileLength, int mixer, bool sourceIsWavAndTargetIsFlac,
            ConversionParameters parameters)
        {
            // BASS_ENCODE_NOHEAD stops BASSenc from sending a WAV header to the encoder, and
            // BASS_ENCODE_AUTOFREE frees the encoder when the channel is freed.
            if (sourceIsWavAndTargetIsFlac)
                BassEnc.BASS_Encode_Start(mixer, cmdLine,
                    BASSEncode.BASS_ENCODE_NOHEAD | BASSEncode.BASS_ENCODE_AUTOFREE, null, IntPtr.Zero, 0);
            else
                BassEnc.BASS_Encode_Start(mixer, cmdLine, BASSEncode.BASS_ENCODE_AUTOFREE, null, IntPtr.Zero, 0);
            var errorCode = Bass.BASS_ErrorGetCode();
            if (errorCode != BASSError.BASS_OK)
            {
                _logger.Warning($"Error when setting up encoder: {errorCode}");
                return;
            }
            _logger.Debug("BassCode(6): " + errorCode);
            PerformEncodingX(mixer, fileLength, parameters.TotalSteps, parameters.CurrentStep);
        }

        /// <summary>
        /// Encodes one cue-sheet segment of a source into cueItem.TempFilename by seeking to the
        /// segment start and reading until the byte position reaches the segment end.
        /// </summary>
        public void PerformSplitFileEx(string source, ConversionParameters parameters,SplitCueItem cueItem,  int currentSplitIndex)
        {
            var stream = Bass.BASS_StreamCreateFile(source, 0, 0, BASSFlag.BASS_STREAM_DECODE);
            var splitCueList = parameters.SplitList;

            var encoder = InitEncoder(stream, source, parameters);
            // The cue item's temp name replaces the path InitEncoder chose, while the TempFilename
            // property still holds the generated one.
            encoder.OutputFile = cueItem.TempFilename;

            // Cue offsets are in seconds and are converted to byte positions for this stream's
            // format.
            var startingPosition = Bass.BASS_ChannelSeconds2Bytes(stream, cueItem.StartOffset);
            Bass.BASS_ChannelSetPosition(stream, startingPosition, BASSMode.BASS_POS_BYTE);

            encoder.Start(null, IntPtr.Zero, false);
            var buf = new byte[65536];

            var endPosition = Bass.BASS_ChannelSeconds2Bytes(stream, cueItem.EndOffset);
            // -1 is sent as the first value before any data is read; the split index and list
            // count give the step position.
            ProgressUpdater?.UpdateUiMultipleSteps(-1, splitCueList.Count, currentSplitIndex, 0, 0);

            try
            {
            while (Bass.BASS_ChannelIsActive(stream) == BASSActive.BASS_ACTIVE_PLAYING)
            {
                Cancellation?.GetCancellationToken.ThrowIfCancellationRequested();
                startingPosition = Bass.BASS_ChannelGetPosition(stream, BASSMode.BASS_POS_BYTE);
                if (startingPosition >= endPosition)
                    break;
                Bass.BASS_ChannelGetData(stream, buf, buf.Length);
            }
            }
            finally
            {
                encoder.Stop();
                Bass.BASS_StreamFree(stream);
            }
        }

        /// <summary>
        /// Set by InternalSetupCdRipper when the drive speed cannot be read;
        /// PerformRipFileByTrackNumber then uses the smaller read chunk.
        /// </summary>
        private bool CdSpeedError { get; set; }
        
        /// <summary>
        /// Configures BASS CD reading before a rip: optional auto speed and retries, then either
        /// the requested rip speed or, if the current speed cannot be read, more retries and speed
        /// -1.
        /// </summary>
        private void InternalSetupCdRipper(int cdDrive, IConversionParameters parameters)
        {
            // With CdRetry, BASS is told to adjust speed automatically and retry failed reads
            // twice.
            if (parameters.CdRetry)
            {
                var ok = Bass.BASS_SetConfig(BASSConfig.BASS_CONFIG_CD_AUTOSPEED, true);
                _logger.Debug("SetConf: BASS_CONFIG_CD_AUTOSPEED: " + ok);
                ok = Bass.BASS_SetConfig(BASSConfig.BASS_CONFIG_CD_RETRY, 2);
                _logger.Debug("SetConf: BASS_CONFIG_CD_RETRY: " + ok);
            }
            var drive = BassCd.BASS_CD_GetInfo(cdDrive);
            _logger.Debug($"MaxSpeed: {drive.maxspeed}");
         
            var speed = BassCd.BASS_CD_GetSpeed(cdDrive);
            var err = Bass.BASS_ErrorGetCode();
            _logger.Debug("SetConf: ErrorGetCdSpeed: " + err);
            _logger.Debug($"speed: {speed}, fac: {5645.0 / speed}");
            // BASS_CD_GetSpeed returns -1 on failure, which is the only case treated as a speed
            // error.
            CdSpeedError = speed == -1;
            if (CdSpeedError)
            {
                Bass.BASS_SetConfig(BASSConfig.BASS_CONFIG_CD_RETRY, 5);
                Bass.BASS_SetConfig(BASSConfig.BASS_CONFIG_CD_AUTOSPEED, true);
                BassCd.BASS_CD_SetSpeed(cdDrive, -1);
                _logger.Info("CdSpeedError: Could not get CD speed, set to optimal");
                return;
            }
            var ripSpeed = parameters.CdRipSpeed;
            BassCd.BASS_CD_SetSpeed(cdDrive, ripSpeed);
            err = Bass.BASS_ErrorGetCode();
            _logger.Debug($"SetConf: BASS_CD_SetSpeed{ripSpeed}: " + err);
        }
        
        /// <summary>
        /// Rips one CD track (1-based) into the chosen format; returns (true, message) when the TOC
        /// is unreadable or seeking fails, otherwise (false, empty).
        /// </summary>
        public (bool isError, string errorMessage) PerformRipFileByTrackNumber(int cdDrive, int track, string source, IConversionParameters parameters)
        {
            _logger.Debug($"PerformRipFileByTrackNumber: track{track}, file:{source}");
            InternalSetupCdRipper(cdDrive, parameters);

            // Only the track length in frames is used; an out-of-range track number throws from
            // GetTrackBoundsFrames and is not caught here.
            var (_, fileLength) = GetTrackBoundsFrames(cdDrive, track);
            if (fileLength == 0)
            {
                _logger.Warning("Could not read TOC");
                return (true, "Could not read TOC");
            }

            // Frames become bytes, e.g. 1000 frames give 2,352,000 bytes, which bounds how much
            // PerformEncoding reads.
            var durationBytes = FramesToBytes(fileLength);
            // BASS numbers CD tracks from 0, hence track - 1.
            var stream = BassCd.BASS_CD_StreamCreate(cdDrive, track - 1, BASSFlag.BASS_STREAM_DECODE);
            if (stream == 0)
            {
                var err = Bass.BASS_ErrorGetCode();
                _logger.Debug("ErrorGetCdStream!: " + err);
            }

            if (!Bass.BASS_ChannelSetPosition(stream, 0, BASSMode.BASS_POS_BYTE))
            {
                var err = "BASS_ChannelSetPosition(0) failed: " + Bass.BASS_ErrorGetCode();
                _logger.Warning(err);
                return (true, err);
            }

            var encoder = InitEncoder(stream, source, parameters);
            // The smaller chunk is used when the drive speed could not be read.
            var chunkSize = CdSpeedError ? 65535 : 655359;
            try
            {
                PerformEncoding(encoder, stream, durationBytes, parameters.TotalSteps, parameters.CurrentStep, chunkSize);
            }
            finally
            {
                Bass.BASS_StreamFree(stream);
            }
            return (false, string.Empty);
        }
        
        /// <summary>
        /// Rips several CD tracks into one output file by switching a single decoding stream from
        /// track to track while one encoder stays attached; returns the encoder's output path.
        /// </summary>
        public string PerformRipMultipleFilesToOneFile( int cdDrive, List<int> tracksToRip, string source, IConversionParameters parameters, int chunkSize = 655349)
        {
            _logger.Debug("PerformRipMultipleFilesToOneFile");
            InternalSetupCdRipper(cdDrive, parameters);
            
            // Track numbers are converted from 1-based to BASS's 0-based indices; an empty list
            // throws when the first entry is read below.
            var adjustedTracksToRip = tracksToRip.Select(t => t - 1).ToList();
            long totalLength = 0;
            // A temporary stream per track is opened only to sum the byte lengths, giving the
            // total used for progress.
            foreach (var trackIndex in adjustedTracksToRip)
            {
                var tempStream = BassCd.BASS_CD_StreamCreate(cdDrive, trackIndex, BASSFlag.BASS_STREAM_DECODE);
                totalLength += Bass.BASS_ChannelGetLength(tempStream, BASSMode.BASS_POS_BYTE);
                Bass.BASS_StreamFree(tempStream);
            }
            var stream = BassCd.BASS_CD_StreamCreate(cdDrive, adjustedTracksToRip[0], BASSFlag.BASS_STREAM_DECODE);
            if (stream == 0)
            {
                var err = Bass.BASS_ErrorGetCode();
                _logger.Debug("ErrorGetCdStream!: " + err);
            }
      
            var encoder = InitEncoder(stream, source, parameters);
            encoder.ChannelHandle = stream;
            encoder.Start(null, IntPtr.Zero, false);
         
            Bass.BASS_ChannelPlay(stream, false);
          
            var buffer = new byte[chunkSize > 0 ? chunkSize : 20000];
            long totalBytesWritten = 0;
            var currentTrackPosition = 0;
            var totalTracks = adjustedTracksToRip.Count;

            foreach (var trackIndex in adjustedTracksToRip)
            {
                currentTrackPosition++;
                // Switching the track on the same stream keeps the attached encoder running, so
                // all tracks land in one file.
                BassCd.BASS_CD_StreamSetTrack(stream, trackIndex);
                    
                while (true)
                {
                    var bytesRead = Bass.BASS_ChannelGetData(stream, buffer, buffer.Length);
                    // A zero or negative read ends the current track and moves on to the next one.
                    if (bytesRead <= 0) break;
                        
                    totalBytesWritten += bytesRead;
                    // Progress is over all selected tracks, e.g. 30,000,000 of 120,000,000 bytes
                    // gives 25.
                    var progressPercent = (int)((totalBytesWritten * 100.0) / totalLength);
                    ProgressUpdater?.UpdateUiMultipleSteps(progressPercent, totalTracks, currentTrackPosition - 1, 0, 0);
                }
            }
            encoder.Stop();
            Bass.BASS_StreamFree(stream);
            return encoder.OutputFile;
        }

        private static long FramesToBytes(long frames)
        {
            return frames * BYTES_PER_FRAME;
        }
        
        /// <summary>
        /// Reads the CD's TOC and returns a track's start and length in frames; the last TOC entry
        /// is treated as the end boundary, so a TOC of 11 entries describes 10 tracks.
        /// </summary>
        private static (int offsetFrames, int lengthFrames) GetTrackBoundsFrames(int cdDrive, int trackNumber1Based)
        {
            var toc = BassCd.BASS_CD_GetTOC(cdDrive, BASSCDTOCMode.BASS_CD_TOC_NORMAL);
            // Fewer than two entries cannot bound any track, so (0, 0) is returned, which callers
            // treat as an unreadable TOC.
            if (toc?.tracks == null || toc.tracks.Count < 2)
                return (0, 0);

            var trackCount = toc.tracks.Count - 1;
            var audioIndex = trackNumber1Based - 1;
            // Track numbers outside 1..trackCount throw rather than returning zero.
            if (audioIndex < 0 || audioIndex >= trackCount)
                throw new ArgumentOutOfRangeException(nameof(trackNumber1Based));

            var offsetFrames = toc.tracks[audioIndex].lba;
            // Both choices select the entry after audioIndex, so the length is the next entry's
            // LBA minus this one's, e.g. 22000 - 150 = 21850 frames.
            var nextLba = (audioIndex + 1 < trackCount) ? toc.tracks[audioIndex + 1].lba : toc.tracks[trackCount].lba;
            var lengthFrames = nextLba - offsetFrames;
            if (lengthFrames < 0) lengthFrames = 0;

            return (offsetFrames, lengthFrames);
        }
    }
}
