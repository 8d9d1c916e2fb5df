/*
 * Wraps the BASS CD add-on for one chosen drive: it lists drives, reads the MusicBrainz disc id
 * and track count, reports whether the drive is ready, and polls the door state. Every query
 * except GetCdDevices needs SelectedCdDeviceIndex, which is set through the property or
 * SetSelectedDeviceIndex. While it is null, the queries return an empty string, zero or false, and
 * polling raises no event. StartStatePolling starts a timer whose Elapsed callback runs on a
 * thread-pool thread, so CdDoorState handlers are called off the caller's thread.
 */
using Helium.Abstractions.Interfaces;
using Un4seen.Bass.AddOn.Cd;

namespace Helium.App.Features.ReRipper
{
    public class ReRipperCdDevice : IReRipperCdDevice
    {
        private readonly IImLog _logger;
        private System.Timers.Timer _pollingTimer;

        public ReRipperCdDevice(IImLog logger)
        {
            _logger = logger;
        }

        public int? SelectedCdDeviceIndex { get; set; }

        public event EventHandler<Models.CdDoorEventArgs>? CdDoorState;

        /// <summary>
        ///     Gets all CD Reading Devices on the System
        /// </summary>
        public List<string> GetCdDevices()
        {
            var cdDevices = new List<string>();
            var dCount = BassCd.BASS_CD_GetDriveCount();

            // A zero or negative count only logs a warning; the loop below then runs no times and
            // an empty list is returned.
            if (dCount <= 0)
            {
                _logger.Warning("No CD devices were found.");
            }

            for (var i = 0; i < dCount; i++)
            {
                var device = BassCd.BASS_CD_GetInfo(i);
                // Null drive infos are skipped, so a position in the returned list can differ from
                // the BASS drive index used for selection.
                if (device != null)
                {
                    cdDevices.Add(device.ToString());
                }
            }

            return cdDevices;
        }

        public string CalculateMusicBrainzDiscId()
        {
            if (SelectedCdDeviceIndex == null)
            {
                return string.Empty;
            }

            return BassCd.BASS_CD_GetID(SelectedCdDeviceIndex.Value, BASSCDId.BASS_CDID_MUSICBRAINZ);
        }

        public int GetNumberOfTracks()
        {
            if (SelectedCdDeviceIndex == null)
            {
                return 0;
            }

            return BassCd.BASS_CD_GetTracks(SelectedCdDeviceIndex.Value);
        }

        public void SetSelectedDeviceIndex(int deviceIndex)
        {
            SelectedCdDeviceIndex = deviceIndex;
        }

        protected virtual void OnCdDoorState(Models.CdDoorEventArgs e)
        {
            CdDoorState?.Invoke(this, e);
        }

        public void StartStatePolling()
        {
            _pollingTimer = new System.Timers.Timer
            {
                Interval = 2000
            };
            _pollingTimer.Elapsed += PollingTimerOnElapsed;
            _pollingTimer.Start();
        }

        public void StopStatePolling()
        {
            // Calling this before StartStatePolling does nothing, because the timer is still null.
            if (_pollingTimer != null)
            {
                _pollingTimer.Stop();
            }
        }

        public bool IsReady()
        {
            if (SelectedCdDeviceIndex == null)
            {
                return false;
            }

            return BassCd.BASS_CD_IsReady(SelectedCdDeviceIndex.Value);
        }

        private void PollingTimerOnElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (SelectedCdDeviceIndex == null)
            {
                return;
            }

            // The event is raised on every two-second tick, even when the door state has not
            // changed, so subscribers receive repeated states.
            var doorState = BassCd.BASS_CD_DoorIsOpen(SelectedCdDeviceIndex.Value)
                ? Models.CdDoorState.Open
                : Models.CdDoorState.Closed;

            var eventArgs = new Models.CdDoorEventArgs
            {
                State = doorState
            };
            OnCdDoorState(eventArgs);
        }
    }
}
