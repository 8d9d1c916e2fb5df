/*
 * Runs ConvertFile's three jobs (converting a file, splitting it by a cue list, and ReplayGain
 * through an external tool) and checks the naming and cue rules they rely on. The source file
 * holds only text, so the Bass.Net engine refuses it, and each test checks what the converter
 * logs, reports and leaves on disk. The class passes itself to the converter and to every
 * SplitCueItem as IApplicationPaths, so all generated temporary names fall inside the test's own
 * folder. ListLog collects the warnings. Progress records the step reports. A DispatchProxy
 * supplies the encoder settings, and GainSettings names the custom gain tool.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Core.Utils.Win.Convert;
using Un4seen.Bass;
using Un4seen.Bass.Misc;

namespace Helium.Core.Utils.Win.Tests
{
    /// <summary>
    /// The converter's jobs (convert a file, split it by its cue list, ReplayGain) run on the Bass.Net
    /// stand-in, which decodes nothing, and the rules they rest on. One class, so that no two tests use
    /// the process-wide engine at once.
    /// </summary>
    public sealed class ConvertFileTests : IDisposable, IApplicationPaths
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder and an
        /// empty log; the "N" format gives 32 hex digits with no hyphens.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "convert_" + Guid.NewGuid().ToString("N"));
        private readonly string _song;
        private readonly ListLog _log = new ListLog();

        public ConvertFileTests()
        {
            Directory.CreateDirectory(_folder);
            _song = Path.Combine(_folder, "song.flac");
            // Text with a .flac name: the file exists, so the existence check passes, but the
            // engine cannot decode it, which the first test sees as BASS_ERROR_FORMAT.
            File.WriteAllText(_song, "not audio");
        }

        /// <summary>
        /// The converter and the cue items read this through IApplicationPaths, so a freshly
        /// generated temporary file lands in _folder, as the InitEncoder test checks.
        /// </summary>
        public string TempPath => _folder;

        public void Dispose()
        {
            // The recursive delete also removes any output or script file a test created.
            Directory.Delete(_folder, true);
        }

        // No encoder settings: the engine refuses the source before the converter reads them.
        private ConvertFile NewConverter() => new ConvertFile(this, null, _log);

        [Fact]
        public void ConvertFile_EngineRefusesTheSource_LogsTheFailedStepAndWritesNothing()
        {
            var temp = Path.Combine(_folder, "out.mp3");

            // An explicit output name is passed, so the only file that could appear is the one
            // checked at the end.
            NewConverter().PerformConvertFile(_song, new ConversionParameters { ConversionMode = ConversionModes.MP3 }, temp);

            Assert.Equal(BASSError.BASS_ERROR_FORMAT, Bass.BASS_ErrorGetCode());
            // The log holds exactly two warnings, in this order: the failed step first, then the
            // engine error line.
            Assert.Equal(new[] { "Could not init stream", "Error initializing BASS: 0" }, _log.Warnings);
            Assert.False(File.Exists(temp));
        }

        [Fact]
        public void ConvertFile_MissingSource_StopsBeforeTheEngine()
        {
            var missing = Path.Combine(_folder, "missing.flac");

            // The output name is empty because the run stops at the existence check; the warning
            // text, including "does not exists", is matched word for word.
            NewConverter().PerformConvertFile(missing, new ConversionParameters { ConversionMode = ConversionModes.MP3 }, "");

            Assert.Equal(new[] { "PerformConvertFile: " + missing + " does not exists" }, _log.Warnings);
        }

        [Fact]
        public void SplitByCue_EngineRefusesTheSource_ReportsTheStepAndLeavesNoTrackFile()
        {
            // The two cue items cover 0–10 and 10–20. Only the second gets a temporary name, and
            // that name is the file checked at the end.
            var first = new SplitCueItem(this) { StartOffset = 0, EndOffset = 10 };
            var second = new SplitCueItem(this) { StartOffset = 10, EndOffset = 20 };
            second.SetTempFilename(ConversionModes.Wave);
            var parameters = new ConversionParameters { ConversionMode = ConversionModes.Wave, SplitMode = true, SplitList = new List<SplitCueItem> { first, second } };
            var progress = new Progress();
            var converter = NewConverter();
            converter.ProgressUpdater = progress;

            // Splits the second item as step 2; the split list in the parameters holds both items.
            converter.PerformSplitFileEx(_song, parameters, second, 2);

            // Only the multi-step report is recorded: a single call with value -1, total steps 2
            // and current step 2.
            Assert.Equal(new[] { (-1, 2, 2) }, progress.Steps);
            // The split path ends with NOTAVAIL, where plain conversion ended with FORMAT, so the
            // two jobs stop at different engine calls.
            Assert.Equal(BASSError.BASS_ERROR_NOTAVAIL, Bass.BASS_ErrorGetCode());
            // The splitter dialog tags, gains and moves only the track files that exist.
            Assert.False(File.Exists(second.TempFilename));
        }

        [Fact]
        public void InitEncoder_OverrideNameWinsOverStrictNameWhichWinsOverANewTempName()
        {
            // Precedence, checked in three calls: an explicit output name beats StrictTempName,
            // which beats a newly generated temporary name.
            var converter = NewConverter();
            var strict = Path.Combine(_folder, "strict.aiff");

            var aiff = converter.InitEncoder(0, _song, new ConversionParameters { ConversionMode = ConversionModes.AIFF, StrictTempName = strict }, "");
            Assert.IsType<EncoderAIFF>(aiff);
            Assert.Equal(strict, aiff.OutputFile);
            // NewFilename is set even when the temporary name is fixed: it is the source path with
            // the mode's extension.
            Assert.Equal(Path.ChangeExtension(_song, ".aiff"), converter.NewFilename);

            var wav = converter.InitEncoder(0, _song, new ConversionParameters { ConversionMode = ConversionModes.Wave, StrictTempName = strict }, "given.wav");
            Assert.Equal("given.wav", wav.OutputFile);

            var fresh = converter.InitEncoder(0, _song, new ConversionParameters { ConversionMode = ConversionModes.Wave }, "");
            Assert.Equal(_folder, Path.GetDirectoryName(fresh.OutputFile));
            Assert.Equal(".wav", Path.GetExtension(fresh.OutputFile));
            // With no given or strict name, the generated name is remembered in TempFilename.
            Assert.Equal(fresh.OutputFile, converter.TempFilename);
        }

        [Fact]
        public void InitEncoder_Wma_FollowsTheWmaBitrateModeNotTheMp3One()
        {
            // Every member call on the proxy goes through Mp3CbrWmaVbrSettings.Invoke, so the MP3
            // constant-bitrate flag is true and all other settings are false, zero or null.
            var settings = DispatchProxy.Create<IEncoderSettings, Mp3CbrWmaVbrSettings>();

            var wma = new ConvertFile(this, settings, _log).InitEncoder(0, _song, new ConversionParameters { ConversionMode = ConversionModes.WMA });

            // WmaUseConstantBitrate reads as false, so the WMA encoder is set to VBR. Had the
            // converter followed the MP3 flag, which is true, this would be false.
            Assert.True(Assert.IsType<EncoderWMA>(wma).WMA_UseVBR);
        }

        /// <summary>
        /// For each mode, the extension of the final name and the one FileExt gives for temporary
        /// files; for AIFF the temporary extension is empty.
        /// </summary>
        [Theory]
        [InlineData(ConversionModes.WavPack, ".wv", ".wv")]
        [InlineData(ConversionModes.M4A, ".m4a", ".m4a")]
        [InlineData(ConversionModes.MP4, ".mp4", ".mp4")]
        [InlineData(ConversionModes.Opus, ".opus", ".opus")]
        [InlineData(ConversionModes.AIFF, ".aiff", "")]
        public void NewFilenameAndTempExtension_FollowTheMode(ConversionModes mode, string newExtension, string tempExtension)
        {
            Assert.Equal(Path.ChangeExtension(_song, newExtension), ConvertFile.GetNewFilename(_song, new ConversionParameters { ConversionMode = mode }));
            Assert.Equal(tempExtension, ConvertHelpers.FileExt(mode));
        }

        [Fact]
        public void LastStartPosition_IsTheLatestCueStartInAnyOrder()
        {
            var parameters = new ConversionParameters { SplitList = new List<SplitCueItem>() };
            // An empty split list gives 0.
            Assert.Equal(0, parameters.LastStartPosition);

            foreach (var start in new[] { 2.0, 95.5, 40.1 })
                parameters.SplitList.Add(new SplitCueItem(this) { StartOffset = start });
            // The starts are added out of order, and the result is the largest start (95.5), not
            // the last one added (40.1).
            Assert.Equal(95.5, parameters.LastStartPosition);

            // With SplitList left null, reading the property throws rather than returning 0.
            Assert.Throws<NullReferenceException>(() => new ConversionParameters().LastStartPosition);
        }

        [Fact]
        public void AlbumGain_RunsTheCustomToolOnceWithEveryFileQuoted()
        {
            var argsFile = Path.Combine(_folder, "args.txt");
            var tool = Path.Combine(_folder, "gain.sh");
            // The script writes all its arguments, space-joined by echo, into args.txt, which lets
            // the test read what the converter passed.
            File.WriteAllText(tool, "#!/bin/sh\necho \"$@\" > '" + argsFile + "'\n");
            // File.SetUnixFileMode is not supported on Windows, so this test only runs where a
            // shell script can be executed.
            File.SetUnixFileMode(tool, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            var files = new List<string> { Path.Combine(_folder, "a b.flac"), Path.Combine(_folder, "c.flac") };

            ConvertFile.ApplyAlbumGain(files, new GainSettings { CustomGainApp = tool, CustomGainArgsAlbum = "-a" }, _log);

            // A single line: the album arguments, then both paths in list order, written by one
            // run of the tool.
            Assert.Equal("-a " + files[0] + " " + files[1], File.ReadAllText(argsFile).Trim());
            Assert.Empty(_log.Warnings);
        }

        [Fact]
        public void TrackGain_WithoutTheBundledTool_OnlyLogsAWarning()
        {
            // CustomGainApp is empty, so HasCustomTool is false; the missing tool ends in exactly
            // one logged warning, not a thrown exception.
            ConvertFile.ApplyTrackGain(_song, new GainSettings(), _log);

            var warning = Assert.Single(_log.Warnings);
            Assert.StartsWith("Error in ApplyTrackGain: ", warning);
        }

        private sealed class Progress : IProgressUpdater
        {
            public List<(int, int, int)> Steps { get; } = new List<(int, int, int)>();

            public void UpdateUi(int value) { }

            /// <summary>
            /// Only value, totalSteps and currentStep are kept; the sub-step values and UpdateUi
            /// calls are dropped.
            /// </summary>
            public void UpdateUiMultipleSteps(int value, int totalSteps, int currentStep, int subValue = 0, int subTotal = 0) => Steps.Add((value, totalSteps, currentStep));
        }

        // MP3 at a constant bitrate, WMA at a variable one (WmaUseConstantBitrate false); every other setting its default.
        public class Mp3CbrWmaVbrSettings : DispatchProxy
        {
            /// <summary>
            /// Matches the property getter by its compiled name. Any other value-type result is its
            /// default (false, 0), and any reference-type result is null; DispatchProxy.Create
            /// needs this class to be non-sealed.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args) =>
                targetMethod.Name == "get_Mp3UseConstantBitrate" ? true
                : targetMethod.ReturnType.IsValueType ? Activator.CreateInstance(targetMethod.ReturnType) : null;
        }

        private sealed class GainSettings : ICustomGainSettings
        {
            public string CustomGainApp { get; set; }
            public string CustomGainArgsTrack { get; set; }
            public string CustomGainArgsAlbum { get; set; }
            /// <summary>
            /// HasCustomTool is derived from CustomGainApp, so leaving the path unset selects the
            /// bundled-tool path.
            /// </summary>
            public bool HasCustomTool => !string.IsNullOrEmpty(CustomGainApp);
        }
    }
}
