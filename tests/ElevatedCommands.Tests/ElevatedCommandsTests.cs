/*
 * Runs the ElevatedCommands program through ProgramRunner with a command name and its arguments.
 * It checks the exit code, standard output, standard error and the files left behind. Each test
 * instance gets its own temp folder, created in the constructor and deleted with all its contents
 * in Dispose.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace ElevatedCommands.Tests
{
    /// <summary>
    /// Runs the built ElevatedCommands program (copied beside the tests by the project reference) as a
    /// separate process on files made in a temp folder.
    /// </summary>
    public sealed class ElevatedCommandsTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "elevated_" + Guid.NewGuid().ToString("N"));

        public ElevatedCommandsTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// ProgramRunner runs the program with these arguments and returns its exit code with the
        /// captured output and error text.
        /// </summary>
        private static (int ExitCode, string Output, string Error) Run(params string[] args) => ProgramRunner.Run("ElevatedCommands.dll", args);

        [Fact]
        public void Move_MovesTheFile()
        {
            var source = Path.Combine(_folder, "library.db");
            var target = Path.Combine(_folder, "moved.db");
            File.WriteAllText(source, "library");

            // Afterwards the source must be gone and the target must hold its content.
            var result = Run("MOVE", source, target);

            Assert.Equal(0, result.ExitCode);
            Assert.False(File.Exists(source));
            Assert.Equal("library", File.ReadAllText(target));
        }

        [Fact]
        public void CompressBackup_ZipsTheFolder()
        {
            var backup = Path.Combine(_folder, "backup");
            Directory.CreateDirectory(Path.Combine(backup, "sub"));
            File.WriteAllText(Path.Combine(backup, "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(backup, "sub", "b.txt"), "beta");
            var zipPath = Path.Combine(_folder, "backup.zip");

            var result = Run("compressbackup", backup, zipPath);

            Assert.Equal(0, result.ExitCode);
            using var zip = ZipFile.OpenRead(zipPath);
            // Entry names are relative to the backup folder, with a forward slash for the
            // subfolder; they are sorted ordinally so the archive's own order does not matter.
            Assert.Equal(new[] { "a.txt", "sub/b.txt" }, zip.Entries.Select(e => e.FullName).OrderBy(n => n, StringComparer.Ordinal));
            using var reader = new StreamReader(zip.GetEntry("sub/b.txt").Open());
            Assert.Equal("beta", reader.ReadToEnd());
        }

        [Fact]
        public void CompressBackup_FailsAndKeepsAnExistingZip()
        {
            var backup = Path.Combine(_folder, "backup");
            Directory.CreateDirectory(backup);
            File.WriteAllText(Path.Combine(backup, "a.txt"), "alpha");
            var zipPath = Path.Combine(_folder, "backup.zip");
            // A zip already at the target makes the command fail with an IOException on standard
            // error and a non-zero exit code, and the old file is left as it was.
            File.WriteAllText(zipPath, "older backup");

            var result = Run("compressbackup", backup, zipPath);

            Assert.NotEqual(0, result.ExitCode);
            Assert.Contains("IOException", result.Error);
            Assert.Equal("older backup", File.ReadAllText(zipPath));
        }

        [Fact]
        public void OpenPort_WithANonNumericPort_FailsBeforeTryingAnything()
        {
            // The port is parsed before any mapping or firewall step, so a non-numeric port fails
            // with a FormatException and neither step prints its message.
            var result = Run("openport", "http");

            Assert.NotEqual(0, result.ExitCode);
            Assert.Contains("FormatException", result.Error);
            Assert.DoesNotContain("Adding mapping", result.Output);
            Assert.DoesNotContain("Windows Firewall", result.Output);
        }

        [Fact]
        public void OpenPort_WithoutRouterOrFirewall_ReportsEachFailureAndCarriesOn()
        {
            // Each step reports its own failure on standard output, yet the program exits with 0
            // and writes nothing to standard error.
            var result = Run("openport", "8080");

            Assert.Equal(0, result.ExitCode);
            Assert.Contains("Adding mapping for port 8080.", result.Output);
            Assert.Contains("Unable to map port.", result.Output);
            Assert.Contains("Opening port 8080 in Windows Firewall.", result.Output);
            Assert.Contains("Unable to open port in Windows Firewall.", result.Output);
            Assert.Equal(string.Empty, result.Error);
        }
    }
}
