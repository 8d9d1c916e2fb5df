using System;
using System.IO;

namespace CliConv.Tests
{
    /// <summary>
    /// Runs the built CliConv program (copied beside the tests by the project reference) as a separate
    /// process on job files made in a temp folder. The audio engine is the Bass.Net stand-in, which
    /// loads plugin files but decodes nothing, so a job runs until the engine refuses the source.
    /// </summary>
    public sealed class CliConvJobTests : IDisposable
    {
        private static readonly string[] Plugins =
        {
            "bassalac.dll", "bassflac.dll", "basshls.dll", "bassopus.dll", "basswebm.dll",
            "basswma.dll", "basswv.dll", "bassdsd.dll", "bass_aac.dll", "bass_mpc.dll"
        };

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "cliconv_" + Guid.NewGuid().ToString("N"));

        public CliConvJobTests()
        {
            // The README's layout: the plug-ins of a 64-bit job in <BassBasePath>/x64.
            Directory.CreateDirectory(Path.Combine(_folder, "bass", "x64"));
            foreach (var plugin in Plugins)
            {
                File.WriteAllText(Path.Combine(_folder, "bass", "x64", plugin), string.Empty);
            }
            File.WriteAllText(Path.Combine(_folder, "lame.exe"), string.Empty);
            File.WriteAllText(Path.Combine(_folder, "song.flac"), "not audio");
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private string Destination => Path.Combine(_folder, "out", "song.mp3");

        private string WriteJob(string command, int start = 0, int end = 0, bool supports64Bit = true)
        {
            var job = Path.Combine(_folder, "job.json");
            File.WriteAllText(job, $@"{{
  ""Command"": ""{command}"",
  ""Source"": ""{Path.Combine(_folder, "song.flac")}"",
  ""Destination"": ""{Destination}"",
  ""BassBasePath"": ""{Path.Combine(_folder, "bass")}"",
  ""LamePath"": ""{Path.Combine(_folder, "lame.exe")}"",
  ""Supports64Bit"": {supports64Bit.ToString().ToLowerInvariant()},
  ""Quality"": 192,
  ""Start"": {start},
  ""End"": {end}
}}");
            return job;
        }

        private static (int ExitCode, string Output, string Error) Run(params string[] args) => ProgramRunner.Run("CliConv.dll", args);

        [Theory]
        [InlineData("encode")]
        [InlineData("ENCODE")]
        public void Encode_LoadsThePluginsAndFailsOnTheSourceTheEngineCannotDecode(string command)
        {
            var result = Run(WriteJob(command));

            Assert.NotEqual(0, result.ExitCode);
            Assert.Contains("[DEBUG] Command: " + command, result.Output);
            Assert.Contains("Will load plugin bass_mpc.dll", result.Output);
            Assert.Contains("Unable to transcode file (1)", result.Error);
            Assert.Contains("Bass.BASS_StreamCreateFile failed", result.Error);
            Assert.Contains("BASS ERROR CODE: BASS_ERROR_FORMAT", result.Error);
            Assert.False(File.Exists(Destination));
        }

        /// <summary>
        /// The plug-ins are looked for in the folder the job names, once: <BassBasePath>/x64 for a
        /// 64-bit job, else <BassBasePath> itself (which holds none here).
        /// </summary>
        [Theory]
        [InlineData(true, "x64", "BASS ERROR CODE: BASS_ERROR_FORMAT")]
        [InlineData(false, "", "Unable to load plugin: bassalac.dll")]
        public void Encode_LoadsThePluginsFromTheFolderTheJobNames(bool supports64Bit, string subfolder, string error)
        {
            var result = Run(WriteJob("encode", supports64Bit: supports64Bit));

            Assert.Contains("[DEBUG] Bass:    " + Path.Combine(_folder, "bass", subfolder) + Environment.NewLine, result.Output);
            Assert.Contains(error, result.Error);
        }

        [Fact]
        public void Split_PrintsTheEngineErrorAndFails()
        {
            var result = Run(WriteJob("split", 10, 20));

            Assert.NotEqual(0, result.ExitCode);
            Assert.Contains("[DEBUG] Start:   10", result.Output);
            Assert.Contains("[DEBUG] End:     20", result.Output);
            // ExtractSubtrack writes the inner error to the console before it rethrows.
            Assert.Contains("Bass.BASS_StreamCreateFile failed", result.Output);
            Assert.Contains("Unable to transcode file (1)", result.Error);
            Assert.False(File.Exists(Destination));
        }

        [Fact]
        public void OtherCommand_DoesNothingAndExitsNormally()
        {
            var result = Run(WriteJob("transcode"));

            Assert.Equal(0, result.ExitCode);
            Assert.Contains("[DEBUG] Command: transcode", result.Output);
            Assert.DoesNotContain("Will load plugin", result.Output);
            Assert.Equal(string.Empty, result.Error);
        }

        [Fact]
        public void MissingArgument_Fails()
        {
            var result = Run();

            Assert.NotEqual(0, result.ExitCode);
            Assert.Contains("IndexOutOfRangeException", result.Error);
        }
    }
}
