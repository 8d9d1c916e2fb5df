/*
 * Keeps a single running instance by using a named system semaphore as a marker. Init first tries
 * to open an existing semaphore. If one exists, another instance is running, so Init sends the
 * first argument to that instance's main window as a WM_COPYDATA message and returns false.
 * Otherwise Init creates the semaphore and takes it. At shutdown, TryReleaseSemaphore gives it
 * back, but only if Init took it.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using Helium.Abstractions.Interfaces;

namespace Helium.App.Infrastructure.Startup;

public class SingleInstanceApp : ISingleInstanceApp
{
    private readonly IImLog _logger;

    /// <summary>
    /// Every instance must use this same name, or they cannot see each other.
    /// </summary>
    private const string SEMAPHORE_NAME = "Helium18AppInstance";
    private Semaphore _semaphore;
    /// <summary>
    /// Set only after WaitOne succeeds, so TryReleaseSemaphore never releases a semaphore this
    /// process did not take.
    /// </summary>
    private bool _shouldRelease;

    public SingleInstanceApp(IImLog logger)
    {
        this._logger = logger;
    }

    public bool Init(string[] arguments)
    {
        _logger.Info("****START ARGS: " + string.Join(",", arguments));
        if (Semaphore.TryOpenExisting(SingleInstanceApp.SEMAPHORE_NAME, out _semaphore))
        {
            if (arguments.Length > 0)
            {
                Process proc = Process.GetCurrentProcess();
                // Process names are compared with and without a .vshost suffix. This finds the
                // other instance whether or not either process runs under that host.
                string processName = proc.ProcessName.Replace(".vshost", "");
                Process otherProc = Process.GetProcesses().FirstOrDefault((Process x) => (x.ProcessName == processName || x.ProcessName == proc.ProcessName || x.ProcessName == proc.ProcessName + ".vshost") && x.Id != proc.Id);
                UnsafeNative.SendMessage(otherProc.MainWindowHandle, arguments[0]);
            }

            _logger.Info("An open Helium instance was found. Quitting.");
            return false;
        }

        try
        {
            _semaphore = new Semaphore(1, 1, SEMAPHORE_NAME);
        }
        catch
        {
            _logger.Info("Could not create application semaphore. Quitting.");
            return false;
        }

        // A timeout of 0 makes the call return at once. It fails if the semaphore's single count
        // was already taken by another process between the open check and the create.
        if (!_semaphore.WaitOne(0))
        {
            _logger.Info("Could not lock application semaphore. Quitting.");
            return false;
        }

        _shouldRelease = true;
        return true;
    }

    public void TryReleaseSemaphore()
    {
        if (_semaphore != null && _shouldRelease)
        {
            _semaphore.Release();
        }
    }

    internal static class UnsafeNative
    {
        const int WM_COPYDATA = 0x0004A;

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("User32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// Returns the string carried by a WM_COPYDATA message. It returns null for any other
        /// message id or when the structure cannot be read.
        /// </summary>
        public static String GetMessage(int message, IntPtr lParam)
        {
            String strMsg;

            if (message == WM_COPYDATA)
            {
                try
                {
                    COPYDATASTRUCT cs = (COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
                    strMsg = cs.lpData;
                }
                catch
                {
                    strMsg = null;
                }
            }
            else
            {
                return null;
            }

            return strMsg;
        }

        public static void SendMessage(IntPtr hwnd, String message)
        {
            // The UTF-16 byte count is used only to size cbData. The string itself is marshalled
            // through lpData as LPWStr.
            byte[] utf16Info = Encoding.Unicode.GetBytes(message);

            COPYDATASTRUCT cds = new COPYDATASTRUCT()
            {
                dwData = IntPtr.Zero,
                lpData = message,
                cbData = utf16Info.Length + 1//1 for null
            };

            int retval = SendMessage(hwnd, WM_COPYDATA, IntPtr.Zero, ref cds);

            if (retval != 0)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        private struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpData;
        }

    }
}
