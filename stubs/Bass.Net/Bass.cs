// Stand-in for Bass.Net's Un4seen.Bass.Bass (the BASS core API) and Un4seen.Bass.BassNet.
// The engine initialises, but it has no output device and no decoder: every stream or
// effect it is asked to make fails (handle 0) and BASS_ErrorGetCode says why; calls on a
// channel fail the same way. Plugins are accepted when their file exists.
using System;
using System.IO;

namespace Un4seen.Bass
{
    public static class BassNet
    {
        /// <summary>
        /// Does nothing in this stub, whereas Bass.Net's Registration registers the library so that
        /// its unregistered splash screen is not shown.
        /// </summary>
        public static void Registration(string email, string registrationKey)
        {
        }
    }

    public delegate void SYNCPROC(int handle, int channel, int data, IntPtr user);

    public delegate void DOWNLOADPROC(IntPtr buffer, int length, IntPtr user);

    public static class Bass
    {
        public static BASSError BASS_ErrorGetCode() => StandIn.LastError;

        /// <summary>
        /// The device, frequency, flags and window are ignored, and one flag covers every device. A
        /// second BASS_Init for any device therefore fails with BASS_ERROR_ALREADY, whereas BASS
        /// lets each device be initialised once.
        /// </summary>
        public static bool BASS_Init(int device, int freq, BASSInit flags, IntPtr win)
        {
            if (StandIn.Initialized)
            {
                StandIn.Fail(BASSError.BASS_ERROR_ALREADY);
                return false;
            }
            StandIn.Initialized = true;
            StandIn.Ok();
            return true;
        }

        public static bool BASS_Free()
        {
            StandIn.Initialized = false;
            StandIn.Ok();
            return true;
        }

        public static int BASS_PluginLoad(string file)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                StandIn.Fail(BASSError.BASS_ERROR_FILEOPEN);
                return 0;
            }
            StandIn.Ok();
            return StandIn.NewHandle();
        }

        public static bool BASS_PluginFree(int handle)
        {
            // Handle 0 fails here, whereas BASS treats 0 as "free all plugins". Any other handle
            // succeeds without being checked.
            if (handle == 0)
                return StandIn.False();
            StandIn.Ok();
            return true;
        }

        public static bool BASS_SetConfig(BASSConfig option, int newValue)
        {
            StandIn.Ok();
            return true;
        }

        public static bool BASS_SetConfig(BASSConfig option, bool newValue)
        {
            StandIn.Ok();
            return true;
        }

        public static bool BASS_SetConfigPtr(BASSConfig option, IntPtr newValue)
        {
            StandIn.Ok();
            return true;
        }

        /// <summary>
        /// Values given to BASS_SetConfig are not kept, so this returns 0 for every option, whereas
        /// BASS returns the current setting.
        /// </summary>
        public static int BASS_GetConfig(BASSConfig option)
        {
            StandIn.Ok();
            return 0;
        }

        public static bool BASS_GetDeviceInfo(int device, BASS_DEVICEINFO info) => StandIn.False();

        public static bool BASS_GetInfo(BASS_INFO info) => StandIn.False();

        public static int BASS_StreamCreateFile(string file, long offset, long length, BASSFlag flags) => StandIn.NoStream(file);

        public static int BASS_StreamCreateURL(string url, int offset, BASSFlag flags, DOWNLOADPROC proc, IntPtr user) => StandIn.NoHandle();

        public static bool BASS_StreamFree(int handle) => StandIn.False();

        public static long BASS_ChannelGetLength(int handle) => BASS_ChannelGetLength(handle, BASSMode.BASS_POS_BYTES);

        public static long BASS_ChannelGetLength(int handle, BASSMode mode)
        {
            StandIn.Fail(BASSError.BASS_ERROR_NOTAVAIL);
            return -1;
        }

        public static long BASS_ChannelGetPosition(int handle) => BASS_ChannelGetPosition(handle, BASSMode.BASS_POS_BYTES);

        public static long BASS_ChannelGetPosition(int handle, BASSMode mode)
        {
            StandIn.Fail(BASSError.BASS_ERROR_NOTAVAIL);
            return -1;
        }

        public static bool BASS_ChannelSetPosition(int handle, long pos) => StandIn.False();

        public static bool BASS_ChannelSetPosition(int handle, long pos, BASSMode mode) => StandIn.False();

        public static bool BASS_ChannelSetPosition(int handle, double seconds) => StandIn.False();

        public static double BASS_ChannelBytes2Seconds(int handle, long pos)
        {
            StandIn.Fail(BASSError.BASS_ERROR_NOTAVAIL);
            return -1;
        }

        public static long BASS_ChannelSeconds2Bytes(int handle, double pos)
        {
            StandIn.Fail(BASSError.BASS_ERROR_NOTAVAIL);
            return -1;
        }

        public static int BASS_ChannelGetData(int handle, byte[] buffer, int length) => NoData();

        public static int BASS_ChannelGetData(int handle, short[] buffer, int length) => NoData();

        public static int BASS_ChannelGetData(int handle, float[] buffer, int length) => NoData();

        public static int BASS_ChannelGetData(int handle, IntPtr buffer, int length) => NoData();

        private static int NoData()
        {
            StandIn.Fail(BASSError.BASS_ERROR_NOTAVAIL);
            return -1;
        }

        public static bool BASS_ChannelGetInfo(int handle, BASS_CHANNELINFO info) => StandIn.False();

        public static BASS_CHANNELINFO BASS_ChannelGetInfo(int handle)
        {
            StandIn.False();
            return null;
        }

        public static BASSActive BASS_ChannelIsActive(int handle)
        {
            StandIn.Fail(BASSError.BASS_ERROR_NOTAVAIL);
            return BASSActive.BASS_ACTIVE_STOPPED;
        }

        public static bool BASS_ChannelPlay(int handle, bool restart) => StandIn.False();

        public static bool BASS_ChannelPause(int handle) => StandIn.False();

        public static bool BASS_ChannelStop(int handle) => StandIn.False();

        public static bool BASS_ChannelSetAttribute(int handle, BASSAttribute attrib, float value) => StandIn.False();

        public static bool BASS_ChannelGetAttribute(int handle, BASSAttribute attrib, ref float value) => StandIn.False();

        public static int BASS_ChannelSetSync(int handle, BASSSync type, long param, SYNCPROC proc, IntPtr user) => StandIn.NoHandle();

        public static bool BASS_ChannelRemoveSync(int handle, int sync) => StandIn.False();

        public static int BASS_ChannelSetFX(int handle, BASSFXType type, int priority) => StandIn.NoHandle();

        public static bool BASS_ChannelRemoveFX(int handle, int fx) => StandIn.False();

        public static bool BASS_FXSetParameters(int handle, object par) => StandIn.False();
    }
}
