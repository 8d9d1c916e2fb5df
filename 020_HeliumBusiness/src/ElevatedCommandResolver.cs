/*
 * Runs privileged operations by starting a helper executable from the application's base directory
 * with the runas verb, which asks Windows for elevation, and then waiting for it to exit. Each
 * public method only builds a command word plus arguments for that executable and returns the
 * (hasException, message) pair from InternalExecute.
 */
using Helium.Abstractions.Interfaces;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Security;

namespace Helium.Business
{
  public static class ElevatedCommandResolver
  {
    private static readonly string ExeFilename = AppDomain.CurrentDomain.BaseDirectory + @"ElevatedCommands.exe";
    private static (bool hasException, string message) InternalExecute(string args, IImLog log)
    {
      log.Info("Will execute elevated command: " + args + " with " + ExeFilename);

      var proInfo = new ProcessStartInfo
      {
        UseShellExecute = true,
        Verb = "runas",
        Arguments = args,
        FileName = ExeFilename,
        CreateNoWindow = true
      };

      try
      {
        var process = new Process { StartInfo = proInfo };
        process.Start();
        process.WaitForExit();
        log.Info($"ExitCode: {process.ExitCode}");
        // Any process that starts counts as success whatever its exit code; the code is only
        // logged, so hasException stays false even when the command itself failed.
        return (false, string.Empty);
      }
      catch (Win32Exception ex)
      {
        // Win32Exception covers cases such as a missing executable or a declined elevation prompt;
        // the message is returned rather than thrown.
        log.Warning("Elevated error: " + ex.Message);
        return (true, ex.Message);
      }
      catch (Exception ex)
      {
        log.Warning("General elevated error: " + ex.Message);
        return (true, ex.Message);
      }
    }

    public static (bool hasException, string message) CompressBackup(string rootPath, string zipFilename, IImLog log)
    {
      // Each path is wrapped in double quotes so a path with spaces stays one argument.
      return InternalExecute($@"compressbackup ""{rootPath}"" ""{zipFilename}""", log);
    }

    public static (bool hasException, string message) OpenPort(int port, IImLog log)
    {
      return InternalExecute($@"openport {port}", log);
    }

    public static (bool hasException, string message) SetupUpnpCastTo(int port, IImLog log)
    {
      return InternalExecute($@"setupcastto {port}", log);
    }

    public static (bool hasException, string message) MoveFile(string source, string dest, IImLog log)
    {
      return InternalExecute($@"move ""{source}"" ""{dest}""", log);
    }
  }
}
