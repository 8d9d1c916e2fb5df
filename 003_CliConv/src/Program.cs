/*
 * Reads a JSON file named by the first argument into conversion parameters, chooses a BASS library
 * folder, logs the settings and runs one transcoder operation. The command string selects either a
 * whole-file encode or a start-to-end subtrack extraction, and any other command does nothing.
 * DebugLog writes every level to the console with a bracketed tag.
 */
using System;
using System.IO;
using Helium.Abstractions;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Api.Logic.Win.Bass;
using Newtonsoft.Json;

namespace CliConv
{
    class Program
    {
        private const string EncodeName = "encode";
        private const string SplitName = "split";
        
        static void Main(string[] args) {
            // args[0] must be present; with no argument this throws before anything is logged.
            var jsonData = File.ReadAllText(args[0]);
            var input = JsonConvert.DeserializeObject<AudioConverterInputParams>(jsonData);
            var log = new DebugLog();
            // With Supports64Bit set, a subfolder matching the running process is appended, so a
            // base path "bass" in a 64-bit process becomes "bass\x64" on Windows.
            var bass = input.Supports64Bit
                ? Path.Combine(input.BassBasePath, Is64Bit ? "x64" : "x86")
                : input.BassBasePath;

                log.Debug("Source:  " + input.Source);
            log.Debug("Dest:    " + input.Destination);
            log.Debug("Command: " + input.Command);
            log.Debug("Bass:    " + bass);
            log.Debug("Lame:    " + input.LamePath);
            log.Debug($"Start:   {input.Start}");
            log.Debug($"End:     {input.End}");
            var transcoder = new BassNetTranscoder(
                bass, 
                input.LamePath, 
                log
            );

            var source = input.Source;
            var destination = input.Destination;

            // Case is ignored, so "Encode" also matches; the two checks are separate ifs, so an
            // unmatched command exits without output beyond the logged settings.
            if (input.Command.Equals(EncodeName, StringComparison.CurrentCultureIgnoreCase)) {
                transcoder.TranscodeFile(
                    source,
                    destination,
                    input.Quality
                );
            }

            if (input.Command.Equals(SplitName, StringComparison.CurrentCultureIgnoreCase)) {
                var start = input.Start;
                var end = input.End;
                transcoder.ExtractSubtrack(
                    source,
                    destination,
                    input.Quality,
                    start,
                    end
                );
            }
        }

        /// <summary>
        /// IntPtr is 8 bytes only in a 64-bit process.
        /// </summary>
        private static bool Is64Bit => (IntPtr.Size == 8);
    }

    public class DebugLog : IImLog
    {
        public void Trace(string message) {
            Console.WriteLine("[TRACE] " + message);
        }

        public void Debug(string message) {
            Console.WriteLine("[DEBUG] " + message);
        }

        public void Info(string message) {
            Console.WriteLine("[INFO] " + message);
        }

        public void Warning(string message) {
            Console.WriteLine("[WARN] " + message);
        }

        public void Error(string message) {
            Console.WriteLine("[ERROR] " + message);
        }

        /// <summary>
        /// The exception and report flag are ignored; only the message is printed.
        /// </summary>
        public void Error(string message, Exception exception, bool report = false) {
            Console.WriteLine("[ERROR] " + message);
        }

        public void Error(string message, Exception exception, System.Collections.Generic.Dictionary<string, string> props) {
            Console.WriteLine("[ERROR] " + message);
        }
    }
}
