/*
 * Converts audio with the BASS library and its encoder add-ons. A decoded file, CD track or
 * cue-split region is read in a pull loop that feeds an encoder writing to a temp path, and
 * ReplayGain tools in the Encoders folder beside the executable run afterwards as child processes.
 * initEncoder is the shared step: it builds the encoder for the chosen format and, as a side
 * effect, sets TempFilename and NewFilename, which callers read after a run. Each Perform method
 * creates a decode stream, attaches an encoder, checks Cancellation and reports progress on each
 * pass, then stops the encoder and frees the stream.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Cd;
using Un4seen.Bass.AddOn.Enc;
using Un4seen.Bass.AddOn.Mix;
using Un4seen.Bass.Misc;
using Helium.Abstractions.Interfaces;
using Helium.App.Classes;
using Helium.App.Types;
using Helium.Utils;
using Helium.Abstractions.Types;
using Helium.Core.Utils.Extensions;

namespace Helium.App.Classes
{
    public class ConvertFile
    {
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
        /// Optional; every loop calls it through a null-conditional, so nothing is reported when it
        /// is unset.
        /// </summary>
        public IProgressUpdater ProgressUpdater { get; set; }

        /// <summary>
        /// Optional; its token is checked once per loop pass, and a cancellation throws
        /// OperationCanceledException out of the loop.
        /// </summary>
        public ICancellation Cancellation { get; set; }

        /// <summary>
        /// Source path with the target format's extension, set by initEncoder; the encoded data
        /// itself goes to TempFilename.
        /// </summary>
        public string NewFilename { get; private set; }

        /// <summary>
        /// Set by every initEncoder call, so after a split it holds the value from the last encoder
        /// built.
        /// </summary>
        public string TempFilename { get; private set; }

        /// <summary>
        /// Runs the ReplayGain tool that matches the file's extension on this one file, with the
        /// path passed through ShortFileName and quoted. An extension other than the four listed
        /// leaves encoderFilename empty, so starting the process throws and the catch below
        /// discards it.
        /// </summary>
        public static void ApplyTrackGain(string filename)
        {
            var ext = Path.GetExtension(filename).ToLowerInvariant();
            var encoderPath = AppDomain.CurrentDomain.BaseDirectory + "Encoders";
            string encoderFilename = string.Empty;
            var sbCmd = new StringBuilder();

            if (ext == ".mp3")
            {
                encoderFilename = encoderPath.IncludeTrailingBackslash() + "mp3gain.exe";
                sbCmd.Append(" /s r ");
            }
            else if (ext == ".flac")
            {
                encoderFilename = encoderPath.IncludeTrailingBackslash() + "metaflac.exe";
                sbCmd.Append(" --add-replay-gain ");
            }
            else if (ext == ".ogg")
            {
                encoderFilename = encoderPath.IncludeTrailingBackslash() + "VorbisGain.exe";
                sbCmd.Append(" ");
            }
            else if (ext == ".wv")
            {
                encoderFilename = encoderPath.IncludeTrailingBackslash() + "wvgain.exe";
                sbCmd.Append(" ");
            }


            sbCmd.AppendFormat("\"{0}\"", filename.ShortFileName());
            // Every exception, including the one execCommand throws on a non-zero exit code, is
            // discarded, so the caller gets no signal that gain was not applied.
            try
            {
                var res = execCommand(encoderFilename, sbCmd.ToString());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Album gain over several files in one tool run. The tool and switches are chosen from the
        /// first file's extension only, and an empty list throws on files[0] before the try block.
        /// Ogg and WavPack get -a; MP3 and FLAC get the same switches as in ApplyTrackGain.
        /// </summary>
        public static void ApplyAlbumGain(System.Collections.Generic.List<string> files)
        {
            var ext = Path.GetExtension(files[0]).ToLowerInvariant();
            var encoderPath = AppDomain.CurrentDomain.BaseDirectory + "Encoders";
            string encoderFilename = string.Empty;
            var sbCmd = new StringBuilder();

            if (ext == ".mp3")
            {
                encoderFilename = encoderPath.IncludeTrailingBackslash() + "mp3gain.exe";
                sbCmd.Append(" /s r ");
            }
            else if (ext == ".flac")
            {
                encoderFilename = encoderPath.IncludeTrailingBackslash() + "metaflac.exe";
                sbCmd.Append(" --add-replay-gain ");
            }
            else if (ext == ".ogg")
            {
                encoderFilename = encoderPath.IncludeTrailingBackslash() + "VorbisGain.exe";
                sbCmd.Append(" -a ");
            }
            else if (ext == ".wv")
            {
                encoderFilename = encoderPath.IncludeTrailingBackslash() + "wvgain.exe";
                sbCmd.Append(" -a ");
            }

            // Each path goes through ShortFileName and is quoted with a trailing space, so two
            // files give "A" "B" after the switch.
            foreach (var file in files)
                sbCmd.AppendFormat("\"{0}\" ", file.ShortFileName());
            try
            {
                var res = execCommand(encoderFilename, sbCmd.ToString());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Single-file album gain with the same tool choice and switches as the list overload, but
        /// the path is quoted as given, without ShortFileName.
        /// </summary>
        public static void ApplyAlbumGain(string filename)
        {
            var ext = Path.GetExtension(filename).ToLowerInvariant();
            var encoderPath = AppDomain.CurrentDomain.BaseDirectory + "Encoders";
            string encoderFilename = string.Empty;
            var sbCmd = new StringBuilder();

            if (ext == ".mp3")
            {
                encoderFilename = encoderPath.IncludeTrailingBackslash() + "mp3gain.exe";
                sbCmd.Append(" /s r ");
            }
            else if (ext == ".flac")
            {
                encoderFilename = encoderPath.IncludeTrailingBackslash() + "metaflac.exe";
                sbCmd.Append(" --add-replay-gain ");
            }
            else if (ext == ".ogg")
            {
                encoderFilename = encoderPath.IncludeTrailingBackslash() + "VorbisGain.exe";
                sbCmd.Append(" -a ");
            }
            else if (ext == ".wv")
            {
                encoderFilename = encoderPath.IncludeTrailingBackslash() + "wvgain.exe";
                sbCmd.Append(" -a ");
            }

            sbCmd.AppendFormat("\"{0}\"", filename);
            try
            {
                var res = execCommand(encoderFilename, sbCmd.ToString());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Starts the tool with no window, gathers stdout and stderr lines into one buffer through
        /// read events, and blocks until it exits. A non-zero exit code throws; otherwise the
        /// combined output is returned.
        /// </summary>
        private static string execCommand(string filename, string arguments)
        {
            var proc = new Process();
            var startInfo = new ProcessStartInfo(filename);
            startInfo.Arguments = arguments;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            startInfo.UseShellExecute = false;
            proc.StartInfo = startInfo;
            var output = new StringBuilder();
            proc.OutputDataReceived += (sender, e) => output.AppendLine(e.Data);
            proc.ErrorDataReceived += (sender, e) => output.AppendLine(e.Data);
            proc.Start();
            // Both redirected streams are read while WaitForExit blocks, so a child that fills
            // either pipe can still run to completion.
            proc.BeginOutputReadLine();
            proc.BeginErrorReadLine();
            proc.WaitForExit();
            if (proc.ExitCode != 0)
                throw new Exception($"Command {startInfo.FileName} returned exit code {proc.ExitCode}");

            var soOutput = string.Empty;
            try
            {
                soOutput = output.ToString();
            }
            catch
            {
                soOutput = string.Empty;
            }

            return soOutput;
        }

        /// <summary>
        /// True when the first cue item starts after 0 seconds; SplitList needs at least one item
        /// or the index throws.
        /// </summary>
        private bool firstSplitIndexAboveZero(ConversionParameters parameters)
        {
            if (parameters.SplitList[0].StartOffset > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Gives the output path for a format without building an encoder, using the same
        /// extensions initEncoder puts into NewFilename; an unlisted mode returns an empty string.
        /// </summary>
        public static string GetNewFilename(string source, ConversionParameters parameters)
        {
            switch (parameters.ConversionMode)
            {
                case ConversionModes.Wav:
                    return Path.ChangeExtension(source, ".wav");
                case ConversionModes.Mp3:
                    return Path.ChangeExtension(source, ".mp3");
                case ConversionModes.Wma:
                    return Path.ChangeExtension(source, ".wma");
                case ConversionModes.Flac:
                    return Path.ChangeExtension(source, ".flac");
                case ConversionModes.Ogg:
                    return Path.ChangeExtension(source, ".ogg");
                case ConversionModes.Wv:
                    return Path.ChangeExtension(source, ".wv");
                // Aac has no body and falls into the shared block below, which picks .aac, .m4a or
                // .mp4 from the mode.
                case ConversionModes.Aac:

                case ConversionModes.M4A:
                case ConversionModes.Mp4:
                    string ext = string.Empty;
                    if (parameters.ConversionMode == ConversionModes.Aac)
                    {
                        ext = ".aac";
                    }
                    else if (parameters.ConversionMode == ConversionModes.M4A)
                    {
                        ext = ".m4a";
                    }
                    else if (parameters.ConversionMode == ConversionModes.Mp4)
                    {
                        ext = ".mp4";
                    }
                    return Path.ChangeExtension(source, ext);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Builds a BASS encoder bound to stream for parameters.ConversionMode without starting it;
        /// callers start it or read its command line. Each call overwrites TempFilename and
        /// NewFilename. A mode without a case returns null: PerformConvertFile then throws on
        /// EncoderCommandLine and logs it in its catch, while the rip and split methods let the
        /// exception reach their caller.
        /// </summary>
        private BaseEncoder initEncoder(int stream, string source, ConversionParameters parameters)
        {
            // A new Guid per call, for example "<guid>.flac" in the temp folder, keeps repeated
            // calls from reusing a temp file.
            var tempName = $"{Guid.NewGuid()}{ConvertHelpers.FileExt(parameters.ConversionMode)}";
            var tempPath = _applicationPaths.TempPath.ShortFileName();
            TempFilename = Path.Combine(tempPath, tempName);

            // A non-empty StrictTempName replaces the generated path as a whole, folder and
            // extension included.
            if (!string.IsNullOrEmpty(parameters.StrictTempName))
                TempFilename = parameters.StrictTempName;

            var encoderPath = AppDomain.CurrentDomain.BaseDirectory + "Encoders";

            switch (parameters.ConversionMode)
            {
                case ConversionModes.Wav:
                    var encWav = new EncoderWAV(stream);
                    // InputFile is null so the encoder is fed from the channel rather than reading
                    // a file.
                    encWav.InputFile = null;
                    NewFilename = Path.ChangeExtension(source, ".wav");
                    encWav.OutputFile = TempFilename;
                    return encWav;
                case ConversionModes.Mp3:
                    var encMp3 = new EncoderLAME(stream);
                    encMp3.EncoderDirectory = encoderPath;
                    encMp3.InputFile = null;
                    NewFilename = Path.ChangeExtension(source, ".mp3");
                    encMp3.OutputFile = TempFilename;
                    // Forced mode ignores the user settings and fixes LAME at 128 kbps with the
                    // Quality preset.
                    if (parameters.ForcedMp3Mode)
                    {
                        encMp3.LAME_Mode = EncoderLAME.LAMEMode.Default;
                        encMp3.LAME_Quality = EncoderLAME.LAMEQuality.Quality;
                        encMp3.LAME_Bitrate = (int)EncoderLAME.BITRATE.kbps_128;
                    }
                    else
                    {
                        encMp3.LAME_Mode = EncoderLAME.LAMEMode.Default;
                        encMp3.LAME_Quality = EncoderLAME.LAMEQuality.Quality;

                        //Check if we use constant bitrate or VBR
                        encMp3.LAME_Bitrate = _encoderSettings.Mp3ConstantBitrateActual;

                        // The constant bitrate is always set; when constant bitrate is off, VBR is
                        // switched on and the quality setting is cast straight to the LAME VBR
                        // enum.
                        if (!_encoderSettings.Mp3UseConstantBitrate)
                        {
                            encMp3.LAME_UseVBR = true;
                            encMp3.LAME_VBRQuality = (EncoderLAME.LAMEVBRQuality)_encoderSettings.Mp3VbrQuality;
                        }
                    }
                    var cmdl = encMp3.EncoderCommandLine;
                    return encMp3;
                case ConversionModes.Wma:
                    var encWma = new EncoderWMA(stream);
                    // VBR is on whenever constant bitrate is off; bitrate and VBR quality are both
                    // assigned in either case.
                    encWma.WMA_UseVBR = !_encoderSettings.WmaUseConstantBitrate;
                    encWma.WMA_Bitrate = _encoderSettings.WmaConstantBitrateActual;
                    encWma.WMA_VBRQuality = _encoderSettings.WmaVbrActual;
                    encWma.InputFile = null;
                    NewFilename = Path.ChangeExtension(source, ".wma");
                    encWma.OutputFile = TempFilename;
                    return encWma;
                case ConversionModes.Flac:
                    var encFlac = new EncoderFLAC(stream);
                    encFlac.EncoderDirectory = encoderPath;
                    encFlac.InputFile = null;
                    NewFilename = Path.ChangeExtension(source, ".flac");
                    encFlac.OutputFile = TempFilename;
                    encFlac.FLAC_CompressionLevel = _encoderSettings.FlacCompression;
                    encFlac.FLAC_ReplayGain = _encoderSettings.FlacUseNormalize;
                    return encFlac;
                case ConversionModes.Ogg:
                    var encOgg = new EncoderOGG(stream);
                    encOgg.EncoderDirectory = encoderPath;
                    encOgg.OGG_Quality = _encoderSettings.OggCompression;
                    encOgg.OGG_UseQualityMode = true;
                    encOgg.InputFile = null;
                    NewFilename = Path.ChangeExtension(source, ".ogg");
                    encOgg.OutputFile = TempFilename;
                    return encOgg;
                case ConversionModes.Wv:
                    var encWv = new EncoderWavPack(stream);
                    encWv.EncoderDirectory = encoderPath;
                    encWv.WV_HighQuality = _encoderSettings.WavPackHighQuality;
                    encWv.WV_FastMode = _encoderSettings.WavPackFastMode;
                    encWv.InputFile = null;
                    NewFilename = Path.ChangeExtension(source, ".wv");
                    encWv.OutputFile = TempFilename;
                    return encWv;
                case ConversionModes.Aac:
                case ConversionModes.M4A:
                case ConversionModes.Mp4:
                    var encAac = new EncoderFAAC(stream);
                    encAac.EncoderDirectory = encoderPath;
                    // 100 is only a starting value; each AAC-family branch below replaces it with
                    // the remapped quality setting for its own mode.
                    encAac.FAAC_UseQualityMode = true;
                    encAac.FAAC_Quality = 100;
                    encAac.InputFile = null;
                    string newExt = string.Empty;

                    if (parameters.ConversionMode == ConversionModes.Aac)
                    {
                        encAac.FAAC_Quality = _encoderSettings.RemappedAacQuality(_encoderSettings.AACQuality);
                        // Only raw .aac turns off MP4 wrapping; .m4a and .mp4 leave the encoder's
                        // wrapping setting as it is.
                        encAac.FAAC_WrapMP4 = false;
                        newExt = ".aac";
                    }
                    else if (parameters.ConversionMode == ConversionModes.M4A)
                    {
                        encAac.FAAC_Quality = _encoderSettings.RemappedAacQuality(_encoderSettings.M4AQuality);
                        newExt = ".m4a";
                    }
                    else if (parameters.ConversionMode == ConversionModes.Mp4)
                    {
                        encAac.FAAC_Quality = _encoderSettings.RemappedAacQuality(_encoderSettings.Mp4Quality);
                        newExt = ".mp4";
                    }
                    NewFilename = Path.ChangeExtension(source, newExt);
                    encAac.OutputFile = TempFilename;

                    var ccmdl = encAac.EncoderCommandLine;


                    return encAac;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Used for CD rips: starts the encoder on the decoding stream and pulls 20000-byte reads,
        /// each of which passes decoded data on to the encoder, until BASS_ChannelGetData returns a
        /// negative value at the end of the stream or on error.
        /// </summary>
        private void PerformEncoding(BaseEncoder encoder, int stream, long fileLength, int totalSteps, int currentStep)
        {
            encoder.Start(null, IntPtr.Zero, false);

            var buffer = new byte[20000];
            var prev = -1;

            try
            {
            while (true)
            {
                Cancellation?.GetCancellationToken.ThrowIfCancellationRequested();

                // Progress is truncated to whole percent and sent only when it changes: 1,500,000
                // of 4,000,000 bytes gives 0.375, so 37.
                var tpos = Bass.BASS_ChannelGetPosition(stream);
                var prog = (double) tpos/(double) fileLength;
                var perc = (int) Math.Truncate(prog*100d);
                if (prev != perc)
                {
                    prev = perc;
                    ProgressUpdater?.UpdateUiMultipleSteps(prev, totalSteps, currentStep);
                }

                var data = Bass.BASS_ChannelGetData(stream, buffer, buffer.Length);
                if (data < 0)
                {
                    break;
                }
            }
            }
            finally
            {
                // Runs however the loop ends, cancellation included, so the encoder is stopped
                // before the exception leaves.
                encoder.Stop();
            }

        }

        /// <summary>
        /// Pull loop for PerformConvertFile, where BassEnc already encodes the mixer output: each
        /// 65536-byte read drives the mixer, and with it the encoder, until the mixer ends and the
        /// read returns a negative value. No encoder is stopped here; BASS_ENCODE_AUTOFREE frees it
        /// when the caller frees the mixer.
        /// </summary>
        private void performEncodingX(int stream, long fileLength, int totalSteps, int currentStep)
        {
            int totalBytes = 0;
            byte[] sampleBuffer = new byte[65536];
            var prev = -1;

            for (;;)
            {
                Cancellation?.GetCancellationToken.ThrowIfCancellationRequested();

                var tpos = Bass.BASS_ChannelGetPosition(stream);
                // Position is taken from the mixer but divided by the length passed in, and the
                // percentage sent is doubled, so 37 is reported as 74.
                var prog = (double) tpos/(double) fileLength;
                var perc = (int) Math.Truncate(prog*100d);
                if (prev != perc)
                {
                    prev = perc;
                    ProgressUpdater?.UpdateUiMultipleSteps(prev*2, totalSteps, currentStep);
                }

                int len = Bass.BASS_ChannelGetData(stream, sampleBuffer, sampleBuffer.Length);
                totalBytes += len;
                if (len < 0)
                    break;
            }
        }

        /// <summary>
        /// Converts a whole file: the source is decoded as float, fed through a two-channel mixer
        /// at the source's sample rate, and encoded by BassEnc with the command line of the encoder
        /// initEncoder prepares. Any exception, cancellation included, is logged and not rethrown,
        /// so the caller cannot tell failure from success by an exception.
        /// </summary>
        public void PerformConvertFile(string source, ConversionParameters parameters)
        {
            int stream = 0;
            int opStream = 0;
            try
            {
                stream = Bass.BASS_StreamCreateFile(source, 0, 0,
                   BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_SAMPLE_FLOAT);

                // Each BASS step logs its error code under a step number; no result is checked,
                // and execution continues regardless.
                var bassErr = Bass.BASS_ErrorGetCode();
                _logger.Info("Err(1): " + bassErr);

                long length = Bass.BASS_ChannelGetLength(stream);
                bassErr = Bass.BASS_ErrorGetCode();
                _logger.Info("Err(2): " + bassErr);

                var inputInfo = Bass.BASS_ChannelGetInfo(stream);
                bassErr = Bass.BASS_ErrorGetCode();
                _logger.Info("Err(3): " + bassErr);

                // BASS_MIXER_END makes the mixer end when its source ends, which is what lets the
                // read loop in performEncodingX finish.
                opStream = BassMix.BASS_Mixer_StreamCreate(inputInfo.freq, 2,
                    BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_MIXER_END);
                bassErr = Bass.BASS_ErrorGetCode();
                _logger.Info("Err(4): " + bassErr);

                // DOWNMIX maps the source channels onto the mixer's two, so a 5.1 file is written
                // as stereo.
                BassMix.BASS_Mixer_StreamAddChannel(opStream, stream,
                    BASSFlag.BASS_MIXER_DOWNMIX);
                bassErr = Bass.BASS_ErrorGetCode();
                _logger.Info("Err(5): " + bassErr);

                // initEncoder serves only for its command line and for the TempFilename and
                // NewFilename it sets; Stop is called on it before BassEnc starts a separate
                // encoder on the mixer.
                var encoder = initEncoder(opStream, source, parameters);
                var commandLine = encoder.EncoderCommandLine;
                encoder.Stop();

                _logger.Info(commandLine);

                // With BASS_ENCODE_PCM, BASSenc writes the PCM data as a WAV file to the path in
                // commandLine instead of running an encoder process.
                if (parameters.ConversionMode == ConversionModes.Wav)
                {
                    BassEnc.BASS_Encode_Start(opStream, commandLine,
                        BASSEncode.BASS_ENCODE_AUTOFREE | BASSEncode.BASS_ENCODE_PCM, null, IntPtr.Zero, 0);
                }
                else
                {
                    BassEnc.BASS_Encode_Start(opStream, commandLine, BASSEncode.BASS_ENCODE_AUTOFREE, null, IntPtr.Zero,
                        0);
                }
                bassErr = Bass.BASS_ErrorGetCode();
                _logger.Info("Err(6): " + bassErr);

                performEncodingX(opStream, length, parameters.TotalSteps, parameters.CurrentStep);
            }
            catch (Exception ex)
            {
                _logger.Error($"PerformConvertFile:{ex.Message} st:{ex.StackTrace}", true);
            }
            finally
            {
                // The mixer is freed before its source; with AUTOFREE, freeing the mixer also
                // releases the encoder attached to it.
                Bass.BASS_StreamFree(opStream);
                Bass.BASS_StreamFree(stream);
            }
        }

        /// <summary>
        /// Rips one CD track through initEncoder and PerformEncoding, measuring progress against
        /// the CD stream's byte length.
        /// </summary>
        public void PerformRipFile(int cdDrive, int track, string source, ConversionParameters parameters)
        {
            _logger.Debug($"RipTrack: {track} file:{source}");

            // track is 1-based here while BASS_CD counts from 0, so track 1 is opened as index 0.
            int stream = BassCd.BASS_CD_StreamCreate(cdDrive, track - 1,
                BASSFlag.BASS_STREAM_DECODE);
            // A failed stream is only logged at debug level; the method continues with handle 0.
            if (stream == 0)
            {
                var bassErr = Bass.BASS_ErrorGetCode();
                _logger.Debug("ErrorGetCdStream!: " + bassErr);
            }

            var length = Bass.BASS_ChannelGetLength(stream);

            var encoder = initEncoder(stream, source, parameters);

            try
            {
                PerformEncoding(encoder, stream, length, parameters.TotalSteps, parameters.CurrentStep);
            }
            finally
            {
                // The stream is freed even when encoding throws, and the exception still reaches
                // the caller.
                Bass.BASS_StreamFree(stream);
            }
        }

        /// <summary>
        /// Returns the index of the first cue item whose start and end, in seconds, contain
        /// position as judged by InRange, or -1 when no item does, as in a gap between tracks.
        /// </summary>
        private int getActiveSplitIndex(double position, ConversionParameters parameters)
        {
            var index = 0;

            foreach (var splitCueItem in parameters.SplitList)
            {
                if (position.InRange(splitCueItem.StartOffset, splitCueItem.EndOffset))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

        /// <summary>
        /// Splits one file into all its cue items in a single pass. One encoder at a time writes to
        /// the current item's TempFilename; when the position moves into another item, that encoder
        /// is stopped and a new one is started for the new item. Gaps are skipped by seeking to the
        /// next item's start, and the loop ends once the position leaves a range at or after
        /// LastStartPosition, or at end of file.
        /// </summary>
        public void PerformSplitFile(string source, ConversionParameters parameters)
        {
            int stream = Bass.BASS_StreamCreateFile(source, 0, 0,
                BASSFlag.BASS_STREAM_DECODE);

            long length = Bass.BASS_ChannelGetLength(stream);

            var splitList = parameters.SplitList;

            var encoder = initEncoder(stream, source, parameters);

            // The first encoder writes item 0; the loop keeps it for index 0 and builds new
            // encoders only for later items.
            encoder.OutputFile = splitList[0].TempFilename;

            encoder.Start(null, IntPtr.Zero, false);
            var buffer = new byte[65536];
            var prev = -1;
            var currentIndex = -1;
            var lastStart = parameters.LastStartPosition;

            // Set to first
            if (splitList.Count == 1 || firstSplitIndexAboveZero(parameters))
            {
                // Seeks to item 0's start when it is the only item or starts after 0; otherwise
                // reading from 0 is already inside item 0.
                var newPos = Bass.BASS_ChannelSeconds2Bytes(stream, splitList[0].StartOffset);
                Bass.BASS_ChannelSetPosition(stream, newPos);
            }

            try
            {
            // A decoding channel stays BASS_ACTIVE_PLAYING until its data runs out, so this test
            // also ends the loop at end of file.
            while (Bass.BASS_ChannelIsActive(stream) == BASSActive.BASS_ACTIVE_PLAYING)
            {
                Cancellation?.GetCancellationToken.ThrowIfCancellationRequested();

                var tpos = Bass.BASS_ChannelGetPosition(stream);
                var dpos = Bass.BASS_ChannelBytes2Seconds(stream, tpos);
                var prog = (double) tpos/(double) length;
                var perc = (int) Math.Truncate(prog*100d);

                var tempIndex = getActiveSplitIndex(dpos, parameters);
                if (currentIndex != tempIndex)
                {
                    // Leaving a range for no range at or past the last start means the last item
                    // is done: with items at 0–180 s and 185–300 s, lastStart is 185, so at 300.x
                    // s the loop breaks.
                    if (currentIndex > -1 && tempIndex == -1 && dpos >= lastStart)
                    {
                        break;
                    }

                    // Otherwise a gap after an item is skipped: at 180.x s no item matches, so the
                    // stream seeks to item 1's start at 185 s and the new index becomes 1. With no
                    // next item, the index stays -1.
                    if (tempIndex == -1 && currentIndex >= 0)
                    {
                        var index = currentIndex + 1;
                        if (index < parameters.SplitList.Count)
                        {
                            tempIndex = index;
                            tpos = Bass.BASS_ChannelSeconds2Bytes(stream, parameters.SplitList[tempIndex].StartOffset);
                            Bass.BASS_ChannelSetPosition(stream, tpos);
                            tpos = Bass.BASS_ChannelGetPosition(stream);
                            dpos = Bass.BASS_ChannelBytes2Seconds(stream, tpos);
                        }
                    }

                    currentIndex = tempIndex;
                    // The item index is passed as the step and the item count as the total; prev
                    // is never updated in this method, so it is always -1.
                    ProgressUpdater?.UpdateUiMultipleSteps(prev, splitList.Count, tempIndex);
                    // Index 0 keeps the encoder started before the loop; a later index stops the
                    // current encoder and opens a new one on that item's TempFilename, while -1
                    // starts none.
                    if (tempIndex > 0)
                    {
                        encoder.Stop();
                        encoder = initEncoder(stream, source, parameters);
                        encoder.OutputFile = splitList[tempIndex].TempFilename;
                        encoder.Start(null, IntPtr.Zero, false);
                    }
                }

                // The read drives decoding and feeds the current encoder; its return value is
                // ignored, and the loop condition ends the pass.
                var data = Bass.BASS_ChannelGetData(stream, buffer, buffer.Length);
            }
            }
            finally
            {
                // Stops whichever encoder is current and frees the stream, also when cancellation
                // throws.
                encoder.Stop();

                Bass.BASS_StreamFree(stream);
            }
        }

        /// <summary>
        /// Encodes a single cue item: it seeks to the item's start, writes to its TempFilename, and
        /// reads until the position reaches the byte offset of its EndOffset or the file ends.
        /// currentSplitIndex is used only for the one progress update sent before the loop.
        /// </summary>
        public void PerformSplitFileEx(string source, ConversionParameters parameters, SplitCueItem cueItem, int currentSplitIndex)
        {
            int stream = Bass.BASS_StreamCreateFile(source, 0, 0,
                BASSFlag.BASS_STREAM_DECODE);

            long length = Bass.BASS_ChannelGetLength(stream);

            var splitList = parameters.SplitList;

            var encoder = initEncoder(stream, source, parameters);

            encoder.OutputFile = cueItem.TempFilename;

            // Set to split position
            var newPos = Bass.BASS_ChannelSeconds2Bytes(stream, cueItem.StartOffset);
            Bass.BASS_ChannelSetPosition(stream, newPos);

            encoder.Start(null, IntPtr.Zero, false);
            var buffer = new byte[65536];
            var prev = -1;
            var lastStart = parameters.LastStartPosition;


            // Fix endsecond
            long endPos = Bass.BASS_ChannelSeconds2Bytes(stream, cueItem.EndOffset);

            ProgressUpdater?.UpdateUiMultipleSteps(prev, splitList.Count, currentSplitIndex);

            try
            {
            while (Bass.BASS_ChannelIsActive(stream) == BASSActive.BASS_ACTIVE_PLAYING)
            {
                Cancellation?.GetCancellationToken.ThrowIfCancellationRequested();

                // The end check runs before each 65536-byte read, so encoding stops at the first
                // read boundary at or past endPos.
                newPos = Bass.BASS_ChannelGetPosition(stream);
                double newSeconds = Bass.BASS_ChannelBytes2Seconds(stream, newPos);
                var prog = (double) newPos/(double) length;
                var perc = (int) Math.Truncate(prog*100d);

                // Exit once the end is reached
                if (newPos >= endPos)
                {
                    break;
                }

                var data = Bass.BASS_ChannelGetData(stream, buffer, buffer.Length);
            }
            }
            finally
            {
                // Runs on every exit from the loop, cancellation included, so the encoder is
                // stopped before the stream is freed.
                encoder.Stop();

                Bass.BASS_StreamFree(stream);
            }
        }

    }
}
