/*
 * Discovers connected MTP devices and turns each usable storage on them into a SyncDestination,
 * listed after a fixed entry for a local folder. Devices and SyncDestinations run the scan lazily
 * on first access, Refresh reruns it, and FindByName searches the device list the last scan left.
 * The scan connects each device, reads its top-level storage folders and disconnects it again,
 * recording COM failures in ErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Helium.Abstractions.Interfaces;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using MediaDevices;

namespace Helium.App.Classes
{
  public class SyncDestination
  {
    public string? DisplayName { get; set; }
    public string? Name { get; set; }
    public string? StorageInfo { get; set; }
    public string? RootPath { get; set; }
  }

  public class MtpManager : IMtpManager
  {
    private readonly List<SyncDestination> _syncDestinations = new List<SyncDestination>();
    private string _errorMessage = null;
    private bool _isPopulated = false;
    private List<MediaDevice> _devices;

    public string ErrorMessage
    {
      get
      {
        return _errorMessage;
      }
    }

    void InternalPopulate()
    {
      _errorMessage = string.Empty;

      _devices = MediaDeviceManager.Instance.GetDevices().ToList();

      _syncDestinations.Clear();

      // This entry has only DisplayName and Name set, and its Name is the braced key
      // "{FolderOnDisc}" rather than a device description.
      _syncDestinations.Add(new SyncDestination() { DisplayName = TranslationHelper.GetString("FolderOnDisc", StringCasing.Normal), Name = "{" + "FolderOnDisc" + "}" });
      
      IImLog? log = ServiceLocator.Instance.Log;

      for (int i = 0; i < _devices.Count; i++)
      {
        // Each device is disconnected at the end of this block but kept undisposed in _devices,
        // so callers can still use it afterwards.
        MediaDevice device = _devices[i];
        {
          // Connect and the root listing sit outside the try, so their failures leave the method
          // and stop the scan of later devices.
          device.Connect(MediaDeviceAccess.Default, MediaDeviceShare.Default, true);
          log.Info("Found mtp device: " + device.FriendlyName + ", desc:" + device.Description);

          MediaDirectoryInfo root = device.GetRootDirectory();
          IEnumerable<string>? dirs = device.EnumerateDirectories(root.FullName);
          if(dirs != null)
          {
            try
            {
              foreach(string name in dirs)
              {
                log.Info("Iterating dir:" + name);
                MediaDirectoryInfo di = device.GetDirectoryInfo(name);
                string? id = di.Id;
                log.Info("StorageId:" + id);
                if(!string.IsNullOrEmpty(id))
                {
                  MediaStorageInfo si = device.GetStorageInfo(id);
                  if(!name.Contains(':'))
                  {
                    long freeSpace = (long)si.FreeSpaceInBytes;

                    // A storage is offered only when the device has a Description, which
                    // FindByName later matches against Name, and reports a capacity above zero;
                    // otherwise it is only logged.
                    if(!string.IsNullOrEmpty(device.Description) && si.Capacity > 0)
                    {
                      string displayName = string.IsNullOrEmpty(device.FriendlyName) ? device.Description : device.FriendlyName;
                      log.Info($"Discovered device: {displayName}, {di.Name}, root:{di.FullName}");
                      _syncDestinations.Add(new SyncDestination() { DisplayName = $"{displayName}: {di.Name} ({freeSpace.ToFileSize()} free)", Name = device.Description, StorageInfo = id, RootPath = di.FullName });
                    }
                    else
                      log.Warning($"Could not add device: {device.FriendlyName}, {di.Name}, root:{di.FullName}");
                  }
                }
              }
            }
            catch(System.Runtime.InteropServices.COMException mex)
            {
              // Each failure overwrites the message, so only the last one survives, and the
              // remaining storages of that device are skipped; the device is still disconnected
              // below.
              _errorMessage = mex.Message;
              ServiceLocator.Instance.Log.Warning("Could not load device: " + device.FriendlyName + ".Ex: " + mex.Message);
            }
          }
          device.Disconnect();
        }
      }
    }

    void Populate()
    {
      if (_isPopulated)
        return;
      // The flag is set before scanning, so a scan that throws is not retried by later property
      // reads.
      _isPopulated = true;
      InternalPopulate();
    }

    public IEnumerable<MediaDevice> Devices
    {
      get
      {
        if (!_isPopulated)
          Populate();

        return _devices;
      }
    }

    public MediaDevice FindByName(string name)
    {
      // Matches Description case-insensitively and returns null when nothing matches. It needs a
      // prior scan, since _devices is only set there.
      return _devices.FirstOrDefault(x => x.Description.Equals(name, StringComparison.CurrentCultureIgnoreCase));
    }

    public void Refresh()
    {
      _devices = MediaDeviceManager.Instance.GetDevices().ToList();
      InternalPopulate();
    }

    public List<SyncDestination> SyncDestinations
    {
      get
      {
        if (!_isPopulated)
          Populate();

        return _syncDestinations;
      }
    }
  }
}
