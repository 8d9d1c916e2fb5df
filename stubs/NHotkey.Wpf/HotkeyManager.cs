// Stand-in for NHotkey.Wpf: HotkeyManager registers a named system-wide hotkey with Windows
// (RegisterHotKey on a message-only window) and calls its handler when Windows reports the key
// (WM_HOTKEY). A key that another program holds throws HotkeyAlreadyRegisteredException.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows.Interop;

namespace NHotkey
{
    /// <summary>The key combination is already held, by this or another program.</summary>
    public class HotkeyAlreadyRegisteredException : Exception
    {
        public HotkeyAlreadyRegisteredException(string name, Exception inner)
            : base($"The hotkey '{name}' is already registered.", inner)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class HotkeyEventArgs : EventArgs
    {
        public HotkeyEventArgs(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool Handled { get; set; }
    }
}

namespace NHotkey.Wpf
{
    public sealed class HotkeyManager
    {
        private const int WmHotkey = 0x0312;
        private const uint ModNoRepeat = 0x4000;

        private static readonly Lazy<HotkeyManager> Instance = new Lazy<HotkeyManager>(() => new HotkeyManager());

        private readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        private readonly Dictionary<int, (string Name, EventHandler<HotkeyEventArgs> Handler)> _handlers = new Dictionary<int, (string, EventHandler<HotkeyEventArgs>)>();
        private readonly HwndSource _window;
        private int _lastId;

        private HotkeyManager()
        {
            // A message-only window (parent HWND_MESSAGE) receives the WM_HOTKEY messages.
            _window = new HwndSource(new HwndSourceParameters("NHotkey") { ParentWindow = new IntPtr(-3), WindowStyle = 0 });
            _window.AddHook(WndProc);
        }

        public static HotkeyManager Current => Instance.Value;

        public void AddOrReplace(string name, Key key, ModifierKeys modifiers, EventHandler<HotkeyEventArgs> handler)
        {
            Remove(name);
            int id = ++_lastId;
            uint vk = (uint)KeyInterop.VirtualKeyFromKey(key);
            if (!RegisterHotKey(_window.Handle, id, (uint)modifiers | ModNoRepeat, vk))
            {
                throw new HotkeyAlreadyRegisteredException(name, new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()));
            }

            _ids[name] = id;
            _handlers[id] = (name, handler);
        }

        public void Remove(string name)
        {
            if (_ids.Remove(name, out int id))
            {
                _handlers.Remove(id);
                UnregisterHotKey(_window.Handle, id);
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WmHotkey && _handlers.TryGetValue(wParam.ToInt32(), out var entry))
            {
                var args = new HotkeyEventArgs(entry.Name);
                entry.Handler?.Invoke(this, args);
                handled = args.Handled;
            }

            return IntPtr.Zero;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);
    }
}
