/*
 * Runs one file or network operation chosen by the first command-line argument: moving a file,
 * zipping a folder into an archive, or opening a TCP port. An unrecognised first argument does
 * nothing. The port case tries a port mapping and then a Windows Firewall rule.
 */
using Lornevik.Networking;
using System;
using System.IO;
using System.IO.Compression;

namespace ElevatedCommands
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            // The comparison ignores case, so "MOVE" or "Move" also select this branch.
            if (args[0].Equals("move", StringComparison.InvariantCultureIgnoreCase))
            {
                string sourcePath = args[1];
                string destPath = args[2];

                File.Move(sourcePath, destPath);
            }
            else if (args[0].Equals("compressbackup", StringComparison.InvariantCultureIgnoreCase))
            {
                string backupFolderPath = args[1];
                string zipPath = args[2];

                // CreateFromDirectory throws if a file already exists at zipPath.
                ZipFile.CreateFromDirectory(backupFolderPath, zipPath);
            }
            else if (args[0].Equals("openport", StringComparison.InvariantCultureIgnoreCase))
            {
                // int.Parse throws on non-numeric text before either try block, so neither port
                // step runs then.
                int portNumber = int.Parse(args[1]);

                try
                {
                    PortMapper p = new PortMapper();
                    Console.WriteLine(String.Format("Adding mapping for port {0}.", portNumber));
                    p.AddTcpMapping("Neon", portNumber, true);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Unable to map port.");
                    Console.WriteLine(ex.Message);
                    Console.WriteLine(ex.StackTrace);
                }

                // This separate try lets the firewall step run even when the mapping above failed.
                try
                {
                    WindowsFirewallManager wm = new WindowsFirewallManager();
                    Console.WriteLine(String.Format("Opening port {0} in Windows Firewall.", portNumber));
                    wm.OpenPort("Neon", portNumber, true);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Unable to open port in Windows Firewall.");
                    Console.WriteLine(ex.Message);
                    Console.WriteLine(ex.StackTrace);
                }
            }
        }
    }
}
