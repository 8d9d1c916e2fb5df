/*
 * Converts, rips and splits audio through BASS decoding channels that feed BASS.NET encoders, and
 * runs outside replay-gain tools on finished files. InitEncoder is the shared step. It picks an
 * encoder for the ConversionParameters mode and binds it to a channel. It also records the
 * temporary output path in TempFilename and the source path with the target extension in
 * NewFilename. The Perform methods open a decoding stream, call InitEncoder, then pull data with
 * BASS_ChannelGetData so the attached encoder writes output, and free their streams at the end.
 * The static gain methods stand apart and only start tools from the Encoders folder beside the
 * executable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.App.Types;
using Helium.Core.Utils;
using Helium.Core.Utils.Extensions;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Cd;
using Un4seen.Bass.AddOn.Enc;
using Un4seen.Bass.AddOn.Mix;
using Un4seen.Bass.Misc;
#pragma warning disable CA1416

namespace Helium.App.Classes
{
    public class ConvertFile
    {
        /// <summary>
        /// Optional; when null, the encoding loops skip progress reporting.
        /// </summary>
        public IProgressUpdater ProgressUpdater { get; set; }
        /// <summary>
        /// Optional; when set, the read loops call ThrowIfCancellationRequested on its token before
        /// each read.
        /// </summary>
        public ICancellation Cancellation { get; set; }
        /// <summary>
        /// Source path with the target extension, set by InitEncoder for each handled mode; the
        /// encoded data itself goes to TempFilename.
        /// </summary>
        public string NewFilename { get; private set; }
        /// <summary>
        /// Set by InitEncoder to the path the encoder writes to; PerformConvertFile first sets it
        /// to its override name, which InitEncoder then replaces on the non-WAV path.
        /// </summary>
        public string TempFilename { get; private set; }
        private readonly IApplicationPaths _applicationPaths;
        private readonly IEncoderSettings _encoderSettings;
        private readonly ILog _logger;

        public ConvertFile(IApplicationPaths applicationPaths, IEncoderSettings encoderSettings, ILog logger)
        {
            _applicationPaths = applicationPaths;
            _encoderSettings = encoderSettings;
            _logger = logger;
        }
        
        /// <summary>
        /// Adds track replay gain to one file by running the tool that matches its extension (.mp3,
        /// .flac, .ogg, .wv) from the Encoders folder, passing FileSystemHelper.ShortFileName of
        /// the path in quotes. For any other extension filepath stays empty, so the process cannot
        /// start, and that exception is swallowed like any tool failure; the caller gets no signal
        /// either way.
        /// </summary>
        public static void ApplyTrackGain(string filename)
        {
            var extension = Path.GetExtension(filename).ToLowerInvariant();
            var encodersPath = AppDomain.CurrentDomain.BaseDirectory + "Encoders";
            var filepath = string.Empty;
            var argsBuilder = new StringBuilder();
            if (extension == ".mp3")
            {
                filepath = FileSystemHelper.IncludeTrailingBackslash(encodersPath) + "mp3gain.exe";
                argsBuilder.Append(" /s r ");
            }
            else if (extension == ".flac")
            {
                filepath = FileSystemHelper.IncludeTrailingBackslash(encodersPath) + "metaflac.exe";
                argsBuilder.Append(" --add-replay-gain ");
            }
            else if (extension == ".ogg")
            {
                filepath = FileSystemHelper.IncludeTrailingBackslash(encodersPath) + "VorbisGain.exe";
                argsBuilder.Append(" ");
            }
            else if (extension == ".wv")
            {
                filepath = FileSystemHelper.IncludeTrailingBackslash(encodersPath) + "wvgain.exe";
                argsBuilder.Append(" ");
            }

            // The quoted path follows the tool options, giving for example the arguments ' /s r
            // "path"' for an mp3 file.
            argsBuilder.AppendFormat("\"{0}\"", FileSystemHelper.ShortFileName(filename));

            try
            {
                execCommand(filepath, argsBuilder.ToString());
            }
            catch
            {
                // Ignore...
            }
        }

        /// <summary>
        /// Album gain for a set of files: the tool is chosen from the first file's extension only,
        /// and every file is appended quoted, so all of them are handled in one run of one tool. An
        /// empty list throws at files[0], before the try, so that error reaches the caller while
        /// tool failures are swallowed.
        /// </summary>
        public static void ApplyAlbumGain(List<string> files)
        {
            var extension = Path.GetExtension(files[0]).ToLowerInvariant();
            var encodersPath = AppDomain.CurrentDomain.BaseDirectory + "Encoders";
            var filepath = string.Empty;
            var argsBuilder = new StringBuilder();
            if (extension == ".mp3")
            {
                filepath = FileSystemHelper.IncludeTrailingBackslash(encodersPath) + "mp3gain.exe";
                argsBuilder.Append(" /s r ");
            }
            else if (extension == ".flac")
            {
                filepath = FileSystemHelper.IncludeTrailingBackslash(encodersPath) + "metaflac.exe";
                argsBuilder.Append(" --add-replay-gain ");
            }
            else if (extension == ".ogg")
            {
                filepath = FileSystemHelper.IncludeTrailingBackslash(encodersPath) + "VorbisGain.exe";
                // Only the .ogg and .wv options differ from ApplyTrackGain, which passes a blank
                // there; mp3 and flac get the same options in both.
                argsBuilder.Append(" -a ");
            }
            else if (extension == ".wv")
            {
                filepath = FileSystemHelper.IncludeTrailingBackslash(encodersPath) + "wvgain.exe";
                argsBuilder.Append(" -a ");
            }

            foreach (var t in files)
            {
                argsBuilder.AppendFormat("\"{0}\" ", FileSystemHelper.ShortFileName(t));
            }

            try
            {
                execCommand(filepath, argsBuilder.ToString());
            }
            catch
            {
                // Ignore...
            }
        }

        /// <summary>
        /// Single-file form of album gain: same tool and option choice as the list overload, but
        /// the path is quoted as given rather than through ShortFileName.
        /// </summary>
        public static void ApplyAlbumGain(string filename)
        {
            var extension = Path.GetExtension(filename).ToLowerInvariant();
            var encodersPath = AppDomain.CurrentDomain.BaseDirectory + "Encoders";
            var filepath = string.Empty;
            var argsBuilder = new StringBuilder();
            if (extension == ".mp3")
            {
                filepath = FileSystemHelper.IncludeTrailingBackslash(encodersPath) + "mp3gain.exe";
                argsBuilder.Append(" /s r ");
            }
            else if (extension == ".flac")
            {
                filepath = FileSystemHelper.IncludeTrailingBackslash(encodersPath) + "metaflac.exe";
                argsBuilder.Append(" --add-replay-gain ");
            }
            else if (extension == ".ogg")
            {
                filepath = FileSystemHelper.IncludeTrailingBackslash(encodersPath) + "VorbisGain.exe";
                argsBuilder.Append(" -a ");
            }
            else if (extension == ".wv")
            {
                filepath = FileSystemHelper.IncludeTrailingBackslash(encodersPath) + "wvgain.exe";
                argsBuilder.Append(" -a ");
            }
            argsBuilder.AppendFormat("\"{0}\"", filename);

            try
            {
                execCommand(filepath, argsBuilder.ToString());
            }
            catch
            {
                // Ignore...
            }
        }

        /// <summary>
        /// Runs a tool with no window, reading stdout and stderr asynchronously into one buffer so
        /// neither pipe can fill and block the process; the parameterless WaitForExit also waits
        /// for those async reads to finish. A non-zero exit code throws, otherwise the combined
        /// text is returned, which the gain methods here discard.
        /// </summary>
        private static string execCommand(string filename, string arguments)
        {
            var p = new Process();
            var psi = new ProcessStartInfo(filename)
            {
                Arguments = arguments,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };

            p.StartInfo = psi;

            var output = new StringBuilder();

            p.OutputDataReceived += (sender, e) => { output.AppendLine(e.Data); };
            p.ErrorDataReceived += (sender, e) => { output.AppendLine(e.Data); };
            p.Start();
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            p.WaitForExit();
            if (p.ExitCode != 0)
            {
                throw new Exception("Command " + psi.FileName + " returned exit code " + p.ExitCode);
            }

            var result = string.Empty;
            try
            {
                result = output.ToString();
            }
            catch
            {
                result = string.Empty;
            }

            return result;
        }

        /// <summary>
        /// True when the first split does not start at the beginning of the file; PerformSplitFile
        /// uses it to decide whether to seek before encoding.
        /// </summary>
        private bool firstSplitIndexAboveZero(ConversionParameters parameters)
        {
            if (parameters.SplitList[0].StartOffset > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps the conversion mode to a destination path by swapping the source's extension, e.g.
        /// song.flac in Mp3 mode gives song.mp3; modes not listed return an empty string.
        /// </summary>
        public static string GetNewFilename(string source, ConversionParameters parameters)
        {
            switch (parameters.ConversionMode)
            {
                case ConversionModes.WAV:
                    return Path.ChangeExtension(source, ".wav");
                case ConversionModes.Mp3:
                    return Path.ChangeExtension(source, ".mp3");
                case ConversionModes.Wma:
                    return Path.ChangeExtension(source, ".wma");
                case ConversionModes.Flac:
                    return Path.ChangeExtension(source, ".flac");
                case ConversionModes.Ogg:
                    return Path.ChangeExtension(source, ".ogg");
                case ConversionModes.WavPack:
                    return Path.ChangeExtension(source, ".wv");
                case ConversionModes.AIFF:
                    return Path.ChangeExtension(source, ".aiff");
                case ConversionModes.Aac:  // Fall-through
                case ConversionModes.M4A:
                case ConversionModes.M4V:
                    // Aac, M4A and M4V share one case but each gets its own extension, M4V mapping
                    // to .mp4.
                    var extension = string.Empty;
                    switch (parameters.ConversionMode)
                    {
                        case ConversionModes.Aac:
                            extension = ".aac";
                            break;
                        case ConversionModes.M4A:
                            extension = ".m4a";
                            break;
                        case ConversionModes.M4V:
                            extension = ".mp4";
                            break;
                    }
                    return Path.ChangeExtension(source, extension);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Builds the encoder for parameters.ConversionMode on the given channel without starting
        /// it. The temp output path is overrideFilename if given, else parameters.StrictTempName if
        /// set, else a new GUID name with the mode's extension in the temp folder; for AIFF that
        /// extension is empty because ConvertHelpers.FileExt has no AIFF case. TempFilename is
        /// overwritten on every call and NewFilename in every handled mode, so after several calls
        /// they describe the last encoder.
        /// </summary>
        public BaseEncoder InitEncoder(int stream, string source, ConversionParameters parameters, string overrideFilename = "")
        {
            string finalFilename; 

            if (string.IsNullOrEmpty(overrideFilename))
            {
                var filename = $"{Guid.NewGuid()}{ConvertHelpers.FileExt(parameters.ConversionMode)}";
                // The temp folder goes through ShortFileName, but the GUID file name is appended
                // as is.
                finalFilename = Path.Combine(FileSystemHelper.ShortFileName(_applicationPaths.TempPath), filename);
                if (!string.IsNullOrEmpty(parameters.StrictTempName))
                {
                    finalFilename = parameters.StrictTempName;
                }
            }
            else
            {
                finalFilename = overrideFilename;
            }

            TempFilename = finalFilename;
            
            _logger.Debug("** INIT ENCODER: " + source + ", tmp:" + finalFilename);

            // Folder of outside encoder programs, handed to the command-line encoders (LAME, FLAC,
            // OGG, WavPack, FAAC); the AIFF, WAV and WMA encoders are not given it.
            var encodersPath = AppDomain.CurrentDomain.BaseDirectory + "Encoders";

            switch (parameters.ConversionMode)
            {
                case ConversionModes.AIFF:
                {
                    // InputFile null makes the encoder take its input from the channel rather than
                    // from a file; every branch sets it the same way.
                    var encoder = new EncoderAIFF(stream) {InputFile = null};
                    NewFilename = Path.ChangeExtension(source, ".aiff");
                    encoder.OutputFile = finalFilename;
                    return encoder;
                }

                case ConversionModes.WAV:
                {
                    var encoder = new EncoderWAV(stream) {InputFile = null};
                    NewFilename = Path.ChangeExtension(source, ".wav");
                    encoder.OutputFile = finalFilename;
                    return encoder;
                }
                case ConversionModes.Mp3:
                {
                    var encoder = new EncoderLAME(stream) {EncoderDirectory = encodersPath, InputFile = null};
                    NewFilename = Path.ChangeExtension(source, ".mp3");
                    encoder.OutputFile = finalFilename;
                    // ForcedMp3Mode ignores the user settings and encodes 128 kbps at high
                    // quality.
                    if (parameters.ForcedMp3Mode)
                    {
                        encoder.LAME_Mode = EncoderLAME.LAMEMode.DEFAULT;
                        encoder.LAME_Quality = EncoderLAME.LAMEQuality.HIGH;
                        encoder.LAME_Bitrate = 128;
                    }
                    else
                    {
                        encoder.LAME_Mode = EncoderLAME.LAMEMode.DEFAULT;
                        encoder.LAME_Quality = EncoderLAME.LAMEQuality.HIGH;
                        encoder.LAME_Bitrate = _encoderSettings.Mp3ConstantBitrateActual;
                        // The constant bitrate is set in both cases; with VBR chosen, VBR is
                        // switched on as well and the integer setting is cast directly to
                        // LAMEVBRQuality, so it must hold a valid member value.
                        if (!_encoderSettings.Mp3UseConstantBitrate)
                        {
                            encoder.LAME_UseVBR = true;
                            encoder.LAME_VBRQuality = (EncoderLAME.LAMEVBRQuality)_encoderSettings.Mp3VbrQuality;
                        }
                    }
                    var cmda = encoder.EncoderCommandLine;
                    return encoder;
                }
                case ConversionModes.Wma:
                {
                    // WMA_UseVBR is the inverse of the constant-bitrate setting; bitrate and VBR
                    // quality are both passed whichever mode is chosen.
                    var encoder = new EncoderWMA(stream)
                    {
                        WMA_UseVBR = !_encoderSettings.WmaUseConstantBitrate,
                        WMA_Bitrate = _encoderSettings.WmaConstantBitrateActual,
                        WMA_VBRQuality = _encoderSettings.WmaVbrActual
                    };
                    encoder.InputFile = null;
                    NewFilename = Path.ChangeExtension(source, ".wma");
                    encoder.OutputFile = finalFilename;
                    return encoder;

                }
                case ConversionModes.Flac:
                {
                    var encoder = new EncoderFLAC(stream) {EncoderDirectory = encodersPath, InputFile = null};
                    NewFilename = Path.ChangeExtension(source, ".flac");
                    encoder.OutputFile = finalFilename;
                    encoder.FLAC_CompressionLevel = _encoderSettings.FlacCompression;
                    var cmda = encoder.EncoderCommandLine;
                    return encoder;
                }
                case ConversionModes.Ogg:
                {
                    // Quality mode is forced on, so OGG_Quality from the settings drives the
                    // encoder.
                    var encoder = new EncoderOGG(stream)
                    {
                        EncoderDirectory = encodersPath,
                        OGG_Quality = _encoderSettings.OggCompression,
                        OGG_UseQualityMode = true,
                        InputFile = null
                    };
                    NewFilename = Path.ChangeExtension(source, ".ogg");
                    encoder.OutputFile = finalFilename;
                    return encoder;
                }
                case ConversionModes.WavPack:
                {
                    var encoder = new EncoderWavPack(stream) {EncoderDirectory = encodersPath};
                    encoder.WV_HighQuality = _encoderSettings.WavPackHighQuality;
                    encoder.WV_FastMode = _encoderSettings.WavPackFastMode;
                    encoder.InputFile = null;
                    NewFilename = Path.ChangeExtension(source, ".wv");
                    encoder.OutputFile = finalFilename;
                    return encoder;
                }
                case ConversionModes.Aac:
                case ConversionModes.M4A:
                case ConversionModes.M4V:
                {
                    // FAAC_UseQualityMode is on, so FAAC_Quality is the setting that counts; it is
                    // set from the raw setting here and then overwritten below with
                    // RemappedAacQuality of that same setting.
                    EncoderFAAC encoder =
                        new EncoderFAAC(stream) {EncoderDirectory = encodersPath, FAAC_UseQualityMode = true};
                    if (parameters.ConversionMode == ConversionModes.Aac)
                        encoder.FAAC_Quality = _encoderSettings.AACQuality;
                    if (parameters.ConversionMode == ConversionModes.M4A)
                        encoder.FAAC_Quality = _encoderSettings.M4AQuality;
                    if (parameters.ConversionMode == ConversionModes.M4V)
                        encoder.FAAC_Quality = _encoderSettings.Mp4Quality;

                    encoder.InputFile = null;
                    var extension = string.Empty;
                    // Only the .aac output sets FAAC_WrapMP4 to false; M4A and M4V keep the
                    // encoder's default.
                    if (parameters.ConversionMode == ConversionModes.Aac)
                    {
                        encoder.FAAC_Quality = _encoderSettings.RemappedAacQuality(_encoderSettings.AACQuality);
                        encoder.FAAC_WrapMP4 = false;
                        extension = ".aac";
                    }
                    if (parameters.ConversionMode == ConversionModes.M4A)
                    {
                        encoder.FAAC_Quality = _encoderSettings.RemappedAacQuality(_encoderSettings.M4AQuality);
                        extension = ".m4a";
                    }
                    if (parameters.ConversionMode == ConversionModes.M4V)
                    {
                        encoder.FAAC_Quality = _encoderSettings.RemappedAacQuality(_encoderSettings.Mp4Quality);
                        extension = ".mp4";
                    }
                    NewFilename = Path.ChangeExtension(source, extension);
                    encoder.OutputFile = finalFilename;

                    var cmda = encoder.EncoderCommandLine;
                    return encoder;
                }
            }

            // Modes without a case return null, after TempFilename has already been set.
            return null;
        }

        /// <summary>
        /// Starts the encoder on the stream, then pulls 20000-byte blocks with BASS_ChannelGetData
        /// so the encoder receives the decoded data, until the call returns a negative value at the
        /// end or on error. Progress is the byte position as a truncated percentage of fileLength
        /// and is sent only when it changes, e.g. position 3,000,000 of 12,000,000 sends 25 once.
        /// The finally stops the encoder even when cancellation throws.
        /// </summary>
        private void PerformEncoding(BaseEncoder encoder, int stream, long fileLength, int totalSteps, int currentStep)
        {
            encoder.Start(null, IntPtr.Zero, false);
            var buffer = new byte[20000];
            var prPercent = -1;
            try
            {
            do
            {
                if (Cancellation != null)
                {
                    Cancellation.GetCancellationToken.ThrowIfCancellationRequested();
                }

                // Calculate the progress percentage (0-100)
                var progressPercent = (int)Math.Truncate((double)Bass.BASS_ChannelGetPosition(stream) / fileLength * 100);
                if (prPercent != progressPercent)
                {
                    prPercent = progressPercent;
                    ProgressUpdater?.UpdateUiMultipleSteps(prPercent, totalSteps, currentStep);
                }
            } while (Bass.BASS_ChannelGetData(stream, buffer, buffer.Length) >= 0);
            }
            finally
            {
                encoder.Stop();
            }
        }
        
        /// <summary>
        /// Same read loop as PerformEncoding but for an encoder started elsewhere with
        /// BASS_Encode_Start, so it neither starts nor stops one; a cancellation exception goes
        /// straight to the caller. The percentage sent is doubled, e.g. 30% of the stream reports
        /// 60, and a negative return from BASS_ChannelGetData ends the loop.
        /// </summary>
        private void performEncodingX(int stream, long fileLength, int totalSteps, int currentStep)
        {
            var size = 0;
            var buffer = new byte[65536];
            var prPercent = -1;
            int progressPercent;
            int bytesread;
            
            do
            {
                if (Cancellation != null)
                {
                    Cancellation.GetCancellationToken.ThrowIfCancellationRequested();
                }

                // Calculate the progress percentage (0-100)
                progressPercent = (int)Math.Truncate((double)Bass.BASS_ChannelGetPosition(stream) / fileLength * 100);
                if (prPercent != progressPercent)
                {
                    prPercent = progressPercent;
                    ProgressUpdater?.UpdateUiMultipleSteps(prPercent * 2, totalSteps, currentStep);
                }

                bytesread = Bass.BASS_ChannelGetData(stream, buffer, buffer.Length);
                size += bytesread;
            } while (bytesread >= 0);
        }

        /// <summary>
        /// Converts a whole file into the temp name. Errors, including cancellation from
        /// performEncodingX, are logged and not rethrown, so the method returns normally after a
        /// failure. WAV mode decodes straight into EncoderWAV; other modes route the file through a
        /// stereo mixer at the source's sample rate and encode from the mixer.
        /// </summary>
        public void PerformConvertFile(string source, ConversionParameters parameters, string overrideTempName = "")
        {
            var chan = 0;
            var mixer = 0;
            try
            {
                // Set before anything else so the WAV path, which never calls InitEncoder, still
                // leaves the override name here.
                TempFilename = overrideTempName;

                // WAV mode skips the mixer: float samples from the source go to EncoderWAV,
                // writing to overrideTempName or else StrictTempName. A decode stream stays
                // BASS_ACTIVE_PLAYING until its data runs out, which ends the loop.
                if (parameters.ConversionMode == ConversionModes.WAV)
                {
                    var srcStream = Bass.BASS_StreamCreateFile(source, 0, 0, BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_SAMPLE_FLOAT);
                    var encoder = new EncoderWAV(srcStream) {InputFile = null};
                    encoder.OutputFile = string.IsNullOrEmpty(overrideTempName) ? parameters.StrictTempName : overrideTempName;
                    encoder.Start(null, IntPtr.Zero, false);
                    var buffer = new byte[65536];
                    while (Bass.BASS_ChannelIsActive(srcStream) == BASSActive.BASS_ACTIVE_PLAYING)
                    {
                        Bass.BASS_ChannelGetData(srcStream, buffer, buffer.Length);
                    }

                    encoder.Stop();
                    Bass.BASS_StreamFree(srcStream);
                    return;
                }
                
                _logger.Debug("Init conversion with file: " + source + " tempname: " + overrideTempName);
                
                chan = Bass.BASS_StreamCreateFile(source, 0, 0, BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_SAMPLE_FLOAT);
                // Each BASS step is followed by reading the last error code into the debug log,
                // numbered 1 to 6, to show which step failed; the codes are not acted on.
                var bassCode = Bass.BASS_ErrorGetCode();
                _logger.Debug($"BassCode(1): {bassCode}");

                var fileLength = Bass.BASS_ChannelGetLength(chan);   // getting length (in bytes)
                bassCode = Bass.BASS_ErrorGetCode();
                _logger.Debug($"BassCode(2): {bassCode}");

                var filePropInf = Bass.BASS_ChannelGetInfo(chan);  // get the channel's sample rate
                bassCode = Bass.BASS_ErrorGetCode();
                _logger.Debug($"BassCode(3): {bassCode}");

                // Because the mixer ends with its source, BASS_ChannelGetData on the mixer returns
                // a negative value at the end of the file, which stops performEncodingX.
                mixer = BassMix.BASS_Mixer_StreamCreate(filePropInf.freq, 2, BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_MIXER_END); // create decoding mixer that ends with its source
                bassCode = Bass.BASS_ErrorGetCode();
                _logger.Debug($"BassCode(4): {bassCode}");
                
                // Downmixing converts any source channel count to the mixer's 2 channels.
                BassMix.BASS_Mixer_StreamAddChannel(mixer, chan, BASSFlag.BASS_MIXER_DOWNMIX); // mix file in (using "downmix") 
                bassCode = Bass.BASS_ErrorGetCode();
                _logger.Debug($"BassCode(5): {bassCode}");

                // Here InitEncoder supplies the command line and sets TempFilename and
                // NewFilename; except for WMA, the encoding is done by BASS_Encode_Start below
                // with that command line, and the encoder object is stopped without having been
                // started.
                var encoder = InitEncoder(mixer, source, parameters, overrideTempName);

                var cmda = encoder.EncoderCommandLine;
                encoder.Stop();

                
                _logger.Debug($"{cmda} tmp: " + overrideTempName);
                // Removes the literal option text ' -r -s 44.1 --bitwidth 16' if the command line
                // contains it, so the outside encoder is not given those options; other command
                // lines pass unchanged.
                cmda = cmda.Replace(" -r -s 44.1 --bitwidth 16", "");
                
                if (parameters.ConversionMode == ConversionModes.WAV)
                {
                    encoder.Start(null, IntPtr.Zero, false);
                    var buffer = new byte[65536];
                    while (Bass.BASS_ChannelIsActive(chan) == BASSActive.BASS_ACTIVE_PLAYING)
                    {
                        Bass.BASS_ChannelGetData(mixer, buffer, buffer.Length);
                    }
                }
                else if (parameters.ConversionMode == ConversionModes.Wma)
                {
                    // WMA is written by the BASS.NET encoder object itself; the loop polls the
                    // source channel, which stops when the file is used up, while reading from the
                    // mixer drives the data into the encoder.
                    encoder.Start(null, IntPtr.Zero, false);
                    var buffer = new byte[65536];
                    while (Bass.BASS_ChannelIsActive(chan) == BASSActive.BASS_ACTIVE_PLAYING)
                    {
                        Bass.BASS_ChannelGetData(mixer, buffer, buffer.Length);
                    }

                    encoder.Stop();
                }
                else
                {
                    // BASS_ENCODE_AUTOFREE frees this encoder together with the mixer when the
                    // finally calls BASS_StreamFree(mixer).
                    BassEnc.BASS_Encode_Start(mixer, cmda, BASSEncode.BASS_ENCODE_AUTOFREE, null, IntPtr.Zero);
                    bassCode = Bass.BASS_ErrorGetCode();
                    _logger.Debug($"BassCode(6): {bassCode}");

                    performEncodingX(mixer, fileLength, parameters.TotalSteps, parameters.CurrentStep);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error while converting file.", ex);
            }
            finally
            {
                // The mixer is freed first, then its source channel, whether or not the conversion
                // failed.
                Bass.BASS_StreamFree(mixer);
                Bass.BASS_StreamFree(chan);
            }
        }

        /// <summary>
        /// Rips one CD track: track is one-based, hence track - 1 for BASS_CD_StreamCreate, so
        /// track 1 reads the disc's first track. If creating the stream fails, the error is only
        /// logged and the method goes on with handle 0.
        /// </summary>
        public void PerformRipFile(int cdDrive, int track, string source, ConversionParameters parameters)
        {
            _logger.Debug("RipTrack: " + track + " file:" + source);
            var cdTrackToRip = BassCd.BASS_CD_StreamCreate(cdDrive, track - 1, BASSFlag.BASS_STREAM_DECODE);
            if (cdTrackToRip == 0)
            {
                var err = Bass.BASS_ErrorGetCode();
                _logger.Debug("ErrorGetCdStream!: " + err);
            }

            var fileLength = Bass.BASS_ChannelGetLength(cdTrackToRip);   // getting length (in bytes)
            // The encoder reads the CD stream directly with no mixer, and PerformEncoding starts
            // and stops it.
            var encoder = InitEncoder(cdTrackToRip, source, parameters);

            try
            {
                PerformEncoding(encoder, cdTrackToRip, fileLength, parameters.TotalSteps, parameters.CurrentStep);
            }
            finally
            {
                Bass.BASS_StreamFree(cdTrackToRip);
            }
        }

        /// <summary>
        /// Returns the index of the first split whose StartOffset to EndOffset range contains
        /// position in seconds, or -1 if none does; e.g. with splits 0-180 and 180-400, position
        /// 250 gives 1.
        /// </summary>
        private int getActiveSplitIndex(double position, ConversionParameters parameters)
        {
            var i = 0;
            foreach (var item in parameters.SplitList)
            {
                if (position.InRange(item.StartOffset, item.EndOffset))
                {
                    return i;
                }
                i++;
            }
            return -1;
        }

        /// <summary>
        /// Splits one source into several outputs in a single pass, each SplitList item getting its
        /// own encoder that writes to the item's TempFilename. It decodes in order and tracks which
        /// split holds the play position. It seeks over gaps between splits, restarts the encoder
        /// when a new split begins, and stops once the position leaves a split at or after
        /// parameters.LastStartPosition.
        /// </summary>
        public void PerformSplitFile(string source, ConversionParameters parameters)
        {
            var chan = Bass.BASS_StreamCreateFile(source, 0, 0, BASSFlag.BASS_STREAM_DECODE);
            var fileLength = Bass.BASS_ChannelGetLength(chan);
            var splitList = parameters.SplitList;
            var encoder = InitEncoder(chan, source, parameters);
            encoder.OutputFile = splitList[0].TempFilename;
            encoder.Start(null, IntPtr.Zero, false);
            var buffer = new byte[65536];
            var prPercent = -1;
            var prSplit = -1;
            var skipFirstItem = parameters.LastStartPosition;
            // Seeks to the first split's start when it is not at 0 or when there is only one
            // split; a single split starting at 0 simply seeks to byte 0.
            if (splitList.Count == 1 || firstSplitIndexAboveZero(parameters))
            {
                var selPos = Bass.BASS_ChannelSeconds2Bytes(chan, splitList[0].StartOffset);
                Bass.BASS_ChannelSetPosition(chan, selPos);
            }
            try
            {
            while (Bass.BASS_ChannelIsActive(chan) == BASSActive.BASS_ACTIVE_PLAYING)
            {
                if (Cancellation != null)
                {
                    Cancellation.GetCancellationToken.ThrowIfCancellationRequested();
                }

                var position = Bass.BASS_ChannelGetPosition(chan, BASSMode.BASS_POS_BYTE); // position in bytes
                var playPos = Bass.BASS_ChannelBytes2Seconds(chan, position); // the elapsed time length

                var progressPercent = (int)Math.Truncate((double)position / fileLength * 100);

                var activeSplit = getActiveSplitIndex(playPos, parameters);
                // A change of split is handled once per transition. Example with splits 0-100 and
                // 120-200 s and LastStartPosition 120: just past 100 s no split matches, prSplit
                // is 0 and 100 < 120, so the stream jumps to 120 s, split 1 becomes active and a
                // new encoder opens its file. Just past 200 s no split matches and 200 >= 120, so
                // the loop ends.
                if (prSplit != activeSplit)
                {
                    if ((prSplit > -1) && (activeSplit == -1) && (playPos >= skipFirstItem))
                    {
                        break;
                    }
                    if ((activeSplit == -1) && (prSplit >= 0))
                    {
                        var cNext = prSplit + 1;
                        if (cNext < parameters.SplitList.Count)
                        {
                            activeSplit = cNext;
                            position = Bass.BASS_ChannelSeconds2Bytes(chan, parameters.SplitList[activeSplit].StartOffset);
                            Bass.BASS_ChannelSetPosition(chan, position);
                            position = Bass.BASS_ChannelGetPosition(chan, BASSMode.BASS_POS_BYTE); // position in bytes
                            playPos = Bass.BASS_ChannelBytes2Seconds(chan, position); // the elapsed time length
                        }
                    }
                    prSplit = activeSplit;
                    ProgressUpdater?.UpdateUiMultipleSteps(prPercent, splitList.Count, activeSplit);
                    // Split 0 keeps the encoder started before the loop; later splits stop the
                    // current encoder and start a fresh one from InitEncoder, which also resets
                    // TempFilename, before OutputFile is replaced with the split's file.
                    if (activeSplit > 0)
                    {
                        encoder.Stop();
                        encoder = InitEncoder(chan, source, parameters);
                        encoder.OutputFile = splitList[activeSplit].TempFilename;
                        encoder.Start(null, IntPtr.Zero, false);
                    }
                }

                // Reading pushes the decoded block into the active encoder and advances the
                // position used on the next pass.
                Bass.BASS_ChannelGetData(chan, buffer, buffer.Length);
            }
            }
            finally
            {
                encoder.Stop();
                Bass.BASS_StreamFree(chan);
            }
        }
        
        /// <summary>
        /// Encodes a single cue item: seeks to its StartOffset, then reads 65536-byte blocks until
        /// the byte position reaches the byte offset of its EndOffset or the stream ends. The
        /// position is checked before each read, so output stops at the first block boundary at or
        /// past the end. Progress is reported once, before the loop, with currentSplitIndex.
        /// </summary>
        public void PerformSplitFileEx(string source, ConversionParameters parameters, SplitCueItem cueItem, int currentSplitIndex)
        {
            var chan = Bass.BASS_StreamCreateFile(source, 0, 0, BASSFlag.BASS_STREAM_DECODE);
            var fileLength = Bass.BASS_ChannelGetLength(chan);
            var splitList = parameters.SplitList;
            var encoder = InitEncoder(chan, source, parameters);
            encoder.OutputFile = cueItem.TempFilename;

            var selPos = Bass.BASS_ChannelSeconds2Bytes(chan, cueItem.StartOffset);
            Bass.BASS_ChannelSetPosition(chan, selPos);

            // Started after the seek, so nothing before StartOffset reaches the encoder.
            encoder.Start(null, IntPtr.Zero, false);

            var buffer = new byte[65536];
            var prPercent = -1;
            var skipFirstItem = parameters.LastStartPosition;

            var endPosition = Bass.BASS_ChannelSeconds2Bytes(chan, cueItem.EndOffset);
            
            ProgressUpdater?.UpdateUiMultipleSteps(prPercent, splitList.Count, currentSplitIndex);
            
            try
            {
            while (Bass.BASS_ChannelIsActive(chan) == BASSActive.BASS_ACTIVE_PLAYING)
            {
                if (Cancellation != null)
                {
                    Cancellation.GetCancellationToken.ThrowIfCancellationRequested();
                }

                var position = Bass.BASS_ChannelGetPosition(chan); // position in bytes
                var playPos = Bass.BASS_ChannelBytes2Seconds(chan, position); // the elapsed time length

                var progressPercent = (int)Math.Truncate((double)position / fileLength * 100);
                
                if (position >= endPosition)
                {
                    break;
                }

                Bass.BASS_ChannelGetData(chan, buffer, buffer.Length);
            }
            }
            finally
            {
                encoder.Stop();
                Bass.BASS_StreamFree(chan);
            }
        }
    }
}
