/*
 * Computes an audio fingerprint and duration for a file by running fpcalc.exe from the
 * application's Encoders folder and parsing the key=value lines it prints. Inputs that are not WAV
 * are first decoded through BASS into a WAV file with a random name under the app's temp path, and
 * that file is deleted after fingerprinting. If decoding fails, it returns an empty string with
 * duration 0. If the output has no duration line, duration stays -1.
 */
using Un4seen.Bass;
using Un4seen.Bass.Misc;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics;
using Helium.App.Models;

namespace Helium.App.Classes
{
	public static class AcoustId
	{
		public static string GetFingerprint(string filename, out int duration)
        {
            string encodedFilename = filename;
            string extension = Path.GetExtension(filename);
            // The extension check is case-sensitive, so a file ending in ".WAV" is also decoded to
            // a temporary copy.
            if (!extension.Equals(".wav") && !extension.Equals(".wave"))
            {
                string tempPath = HeliumGlobal.Instance.TempPath;
                int handle;
                encodedFilename = Path.Combine(tempPath, Guid.NewGuid().ToString());
                encodedFilename = Path.ChangeExtension(encodedFilename, ".wav");
                // BASS_STREAM_DECODE creates a stream that is only read through ChannelGetData and
                // is not played.
                handle = Bass.BASS_StreamCreateFile(filename, 0L, 0L, BASSFlag.BASS_STREAM_DECODE);
                try
                {
                    WaveWriter writer = new WaveWriter(encodedFilename, handle, true);
                    short[] buffer = new short[32768];
                    // Pulls decoded chunks until the decode stream stops reporting playing, which
                    // happens when its data runs out, and appends each non-empty chunk to the
                    // temporary WAV.
                    while (Bass.BASS_ChannelIsActive(handle) == BASSActive.BASS_ACTIVE_PLAYING)
                    {
                        int length = Bass.BASS_ChannelGetData(handle, buffer, 32768);
                        if (length > 0)
                        {
                            writer.Write(buffer, length);
                        }
                    }
                    writer.Close();
                    Bass.BASS_StreamFree(handle);
                }
                catch
                {
                    // Any failure while decoding or writing ends the call here, and fpcalc is
                    // never run.
                    duration = 0;
                    return string.Empty;
                }
            }
            // Quoting keeps a path with spaces as a single argument.
            string filestring = "\"" + encodedFilename + "\"";
            Process process = new Process();
            string path = AppDomain.CurrentDomain.BaseDirectory + "Encoders";
            process.StartInfo.FileName = Path.Combine(path, "fpcalc.exe");
            process.StartInfo.Arguments = filestring;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.CreateNoWindow = true;
            process.Start();
            duration = -1;
            string fingerprint = string.Empty;
            // Reads all standard output before parsing, and splits it on CRLF only, so empty
            // entries are skipped below.
            List<string> output = process.StandardOutput.ReadToEnd().Split(new string[] { "\r\n" }, StringSplitOptions.None).ToList();
            foreach (string line in output)
            {
                if (!string.IsNullOrEmpty(line))
                {
                    // Splits at the first '=', so "DURATION=215" gives the key DURATION and the
                    // value 215, and keys are compared ignoring case.
                    int index = line.IndexOf('=');
                    string key = line.Substring(0, index);
                    string value = line.Substring(index + 1);
                    if (key.Equals("duration", StringComparison.InvariantCultureIgnoreCase))
                    {
                        duration = int.Parse(value);
                    }
                    else if (key.Equals("fingerprint", StringComparison.InvariantCultureIgnoreCase))
                    {
                        fingerprint = value;
                    }
                }
            }
            // Repeats the earlier condition, so only the temporary WAV made here is deleted, never
            // the caller's file.
            if (!extension.Equals(".wav") && !extension.Equals(".wave"))
            {
                File.Delete(encodedFilename);
            }
            return fingerprint;
        }
	}
}
