/*
 * Tests BassNetTranscoder, BassNetAudioAnalyzer and BassNetBpmCalculator against a temp folder
 * holding an empty bass folder, an empty lame.exe and a song.flac that contains only text. Every
 * run therefore ends at a path check, a plug-in load or stream creation. The constructor builds
 * these files for each test and Dispose deletes the whole folder. The analyzer tests also check
 * that Bass is left freed after each call. ListLog, PathFileSystem and Paths are minimal
 * implementations of the logging, file-system and configuration interfaces, with only
 * BassBinariesRootPath set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Helium.Abstractions.Interfaces;
using Helium.Api.Logic.Win.Bass;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.StreamerConfiguration;
using Helium.Api.Models.Types;
using Un4seen.Bass;

namespace CliConv.Tests
{
    /// <summary>
    /// The transcoder's, analyzer's and BPM calculator's own rules that need no decoded audio, run
    /// in-process on the Bass.Net stand-in (which decodes nothing). One class, so that no two tests
    /// use the process-wide engine at once.
    /// </summary>
    public sealed class BassLogicTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, and the GUID gives each one its own folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "basslogic_" + Guid.NewGuid().ToString("N"));
        private readonly string _bass;
        private readonly string _lame;
        private readonly string _song;

        public BassLogicTests()
        {
            // The bass folder starts empty, so no plug-in DLL can be found; the plug-in load
            // failures below depend on this.
            _bass = Path.Combine(_folder, "bass");
            Directory.CreateDirectory(_bass);
            _lame = Path.Combine(_folder, "lame.exe");
            // An empty file is enough to pass the check that the encoder file exists.
            File.WriteAllText(_lame, string.Empty);
            _song = Path.Combine(_folder, "song.flac");
            // The file exists, so source-path checks pass, but its text content cannot be decoded.
            File.WriteAllText(_song, "not audio");
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Each row passes the checks before the one it breaks, in order: DllPath set,
        /// LameEncoderPath set, lame.exe present, source present.
        /// </summary>
        [Theory]
        [InlineData(false, "lame.exe", "song.flac", typeof(ArgumentException), "DllPath has not been set")]
        [InlineData(true, null, "song.flac", typeof(ArgumentException), "LameEncoderPath has not been set")]
        [InlineData(true, "missing.exe", "song.flac", typeof(FileNotFoundException), "Lame.exe could not be found")]
        [InlineData(true, "lame.exe", "missing.flac", typeof(FileNotFoundException), "Unable to read or find file.")]
        public void Transcode_ChecksPathsAndSourceBeforeTheEngine(bool dllSet, string lame, string source, Type expected, string message)
        {
            // An unset path is passed as an empty string; a null lame row maps to that.
            var transcoder = new BassNetTranscoder(dllSet ? _bass : "", lame == null ? "" : Path.Combine(_folder, lame), new ListLog());

            // ThrowsAny accepts any exception type, so the exact type is then checked separately
            // with IsType.
            var error = Assert.ThrowsAny<Exception>(() => transcoder.TranscodeFile(Path.Combine(_folder, source), Path.Combine(_folder, "out.mp3"), 192));

            Assert.IsType(expected, error);
            Assert.Contains(message, error.Message);
        }

        [Fact]
        public void MissingPlugin_IsAnIoErrorForTranscodeAndWrappedForSplit()
        {
            var transcoder = new BassNetTranscoder(_bass, _lame, new ListLog());
            var destination = Path.Combine(_folder, "out.mp3");

            // BASS_ERROR_FILEOPEN turns into an IOException, which TranscodeFile passes on as it is.
            var transcodeError = Assert.Throws<IOException>(() => transcoder.TranscodeFile(_song, destination, 192));
            // The message names the plug-in file and the Bass error code.
            Assert.Contains("Unable to load plugin: bassalac.dll. BASS ERROR CODE: BASS_ERROR_FILEOPEN", transcodeError.Message);

            // ExtractSubtrack wraps every error.
            var splitError = Assert.Throws<Exception>(() => transcoder.ExtractSubtrack(_song, destination, 192, 10, 20));
            Assert.StartsWith("Unable to transcode file (1).", splitError.Message);
            Assert.IsType<IOException>(splitError.InnerException);
        }

        [Fact]
        public void Analyze_MissingFile_ReturnsZerosWithoutKey()
        {
            var log = new ListLog();
            var analyzer = new BassNetAudioAnalyzer(new PathFileSystem(), new Paths(_bass), log);

            // The file does not exist; this is logged as "File not found" and gives the all-zero
            // result with a null key instead of throwing.
            var result = analyzer.Analyze(Path.Combine(_folder, "missing.flac"), needsTemperature: true, needsKey: true);

            Assert.Equal(new Helium.Audio.Analysis.AudioAnalysisResult(0, 0, 0, 0, null), result);
            Assert.Contains(log.Lines, l => l.Contains("File not found"));
        }

        [Theory]
        [InlineData(false, false, false)]
        [InlineData(true, false, false)]
        [InlineData(true, true, false)]
        [InlineData(false, true, true)]
        public void Analyze_UndecodableFile_ReturnsNoTempoNoScoreAndNullKey(bool needsTemperature, bool needsKey, bool engineAlreadyInitialised)
        {
            var log = new ListLog();
            var analyzer = new BassNetAudioAnalyzer(new PathFileSystem(), new Paths(_bass), log);
            if (engineAlreadyInitialised)
            {
                // BASS_ERROR_ALREADY from BASS_Init counts as success.
                Assert.True(Bass.BASS_Init(0, 44100, BASSInit.BASS_DEVICE_DEFAULT, IntPtr.Zero));
            }

            var result = analyzer.Analyze(_song, needsTemperature, needsKey);

            // Whatever was requested, an undecodable file gives zero values and a null key.
            Assert.Equal(new Helium.Audio.Analysis.AudioAnalysisResult(0, 0, 0, 0, null), result);
            // The log line names both the failing call and the Bass error code.
            Assert.Contains(log.Lines, l => l.Contains("BASS_StreamCreateFile returned 0") && l.Contains("BASS_ERROR_FORMAT"));
            // The analyzer frees the engine at the end of every call.
            Assert.True(Bass.BASS_Init(0, 44100, BASSInit.BASS_DEVICE_DEFAULT, IntPtr.Zero));
            // Frees the engine this check just initialised, so the next test starts with Bass
            // uninitialised.
            Bass.BASS_Free();
        }

        [Fact]
        public void Bpm_MissingPlugin_FailsToCalculate()
        {
            var calculator = new BassNetBpmCalculator(new PathFileSystem(), new Paths(_bass));

            var error = Assert.Throws<Exception>(() => calculator.Calculate(_song));

            // Calculate wraps the failure in a plain Exception with a fixed message and keeps the
            // cause as InnerException.
            Assert.Equal("Unable to calculate bpm.", error.Message);
            Assert.StartsWith("Unable to load plugin: ", error.InnerException.Message);
        }

        [Fact]
        public void Bpm_UndecodableFile_FailsInsteadOfReturningATempo()
        {
            // Plug-ins are looked for in an x64 or x86 subfolder matching the process bitness.
            // Empty files there get plug-in loading past the file check, so the failure moves on
            // to stream creation.
            var plugins = Path.Combine(_bass, Environment.Is64BitProcess ? "x64" : "x86");
            Directory.CreateDirectory(plugins);
            foreach (var plugin in new[] { "bass_aac.dll", "bass_fx.dll", "bass_alac.dll", "bassape.dll", "bass_mpc.dll", "bass_wma.dll", "bass_wv.dll", "bass_flac.dll" })
            {
                File.WriteAllText(Path.Combine(plugins, plugin), string.Empty);
            }
            var calculator = new BassNetBpmCalculator(new PathFileSystem(), new Paths(_bass));

            var error = Assert.Throws<Exception>(() => calculator.Calculate(_song));

            Assert.Equal("Unable to calculate bpm.", error.Message);
            Assert.StartsWith("Unable to create stream.", error.InnerException.Message);
        }

        /// <summary>
        /// Collects the messages of every level in one list and drops exceptions and properties, so
        /// tests can search the text.
        /// </summary>
        private sealed class ListLog : IImLog
        {
            public List<string> Lines { get; } = new List<string>();
            public void Trace(string message) => Lines.Add(message);
            public void Debug(string message) => Lines.Add(message);
            public void Info(string message) => Lines.Add(message);
            public void Warning(string message) => Lines.Add(message);
            public void Error(string message) => Lines.Add(message);
            public void Error(string message, Exception exception, bool report = false) => Lines.Add(message);
            public void Error(string message, Exception exception, Dictionary<string, string> props) => Lines.Add(message);
        }

        /// <summary>
        /// Passes each call straight to System.IO and applies no path redirects.
        /// </summary>
        private sealed class PathFileSystem : IFileSystem
        {
            public bool FileExists(string fileName) => File.Exists(fileName);
            public string GetExtension(string fileName) => Path.GetExtension(fileName);
            public string PathCombine(string path1, string path2) => Path.Combine(path1, path2);
            public string PathCombine(string path1, string path2, string path3) => Path.Combine(path1, path2, path3);
            public string ApplyPathRedirects(string path) => path;
        }

        /// <summary>
        /// Only BassBinariesRootPath is set; every other setting keeps its default.
        /// </summary>
        private sealed class Paths : IApiConfiguration
        {
            public Paths(string bass) => BassBinariesRootPath = bass;
            public bool ExtendedLogging { get; set; }
            public bool DebugMode { get; set; }
            public int HostPort { get; set; }
            public bool HostUseSsl { get; set; }
            public CertificateSourceType HostCertificateSource { get; set; }
            public string HostCertificatePfxPath { get; set; }
            public string HostCertificatePassword { get; set; }
            public string HostCertificateThumbprint { get; set; }
            public string ApplicationRootPath { get; set; }
            public string ApplicationBinPath { get; set; }
            public string WwwPath { get; set; }
            public string ImageCacheRootPath { get; set; }
            public string BassBinariesRootPath { get; set; }
            public string LameExePath { get; set; }
            public Dictionary<string, string> PathRedirects { get; set; }
        }
    }
}
