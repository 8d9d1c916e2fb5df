// Stand-in for MediaDevices: portable (MTP) devices. Plain: no device bus is reached here, so
// MediaDeviceManager finds no device; MediaDevice exists only as the type the callers hold, and
// every call on it reports that the device is not connected.
using System;
using System.Collections.Generic;
using System.IO;

namespace MediaDevices
{
    /// <summary>
    /// Imitates the MediaDevices portable-device API without reaching any device: GetDevices always
    /// returns an empty list, and Connect and every file or storage call throw an IOException,
    /// where the library works on the devices Windows reports.
    /// </summary>
    public enum MediaDeviceAccess
    {
        Default = 0
    }

    public enum MediaDeviceShare
    {
        Default = 0
    }

    /// <summary>Finds the connected portable devices.</summary>
    public class MediaDeviceManager
    {
        public static MediaDeviceManager Instance { get; } = new MediaDeviceManager();

        public IEnumerable<MediaDevice> GetDevices() => Array.Empty<MediaDevice>();
    }

    public sealed class MediaDevice : IDisposable
    {
        private MediaDevice()
        {
        }

        public string FriendlyName { get; private set; }

        public string Description { get; private set; }

        private static Exception NotConnected() => new IOException("The device is not connected.");

        public void Connect(MediaDeviceAccess access, MediaDeviceShare share, bool enableCache) => throw NotConnected();

        public void Disconnect()
        {
        }

        public MediaDirectoryInfo GetRootDirectory() => throw NotConnected();

        public MediaDirectoryInfo GetDirectoryInfo(string path) => throw NotConnected();

        public MediaStorageInfo GetStorageInfo(string storageId) => throw NotConnected();

        public IEnumerable<string> EnumerateDirectories(string path) => throw NotConnected();

        public IEnumerable<string> EnumerateFiles(string path) => throw NotConnected();

        public bool DirectoryExists(string path) => throw NotConnected();

        public void CreateDirectory(string path) => throw NotConnected();

        public void DeleteDirectory(string path, bool recursive) => throw NotConnected();

        public void UploadFile(Stream source, string path) => throw NotConnected();

        public void Dispose()
        {
        }
    }

    public class MediaDirectoryInfo
    {
        public string Id { get; internal set; }

        public string Name { get; internal set; }

        public string FullName { get; internal set; }
    }

    public class MediaStorageInfo
    {
        public ulong Capacity { get; internal set; }

        public ulong FreeSpaceInBytes { get; internal set; }
    }
}
