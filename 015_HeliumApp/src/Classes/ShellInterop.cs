using System;
using System.Runtime.InteropServices;

namespace Helium.App.Classes;

/// <summary>Calls into the Windows shell.</summary>
public static class ShellInterop
{
    private const uint ShopFilePath = 0x2;

    [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool SHObjectProperties(IntPtr hwnd, uint shopObjectType, string pszObjectName, string pszPropertyPage);

    /// <summary>Opens the shell's properties dialog of a file or folder.</summary>
    public static void ShowFileProperties(string path)
    {
        SHObjectProperties(IntPtr.Zero, ShopFilePath, path, null);
    }
}
