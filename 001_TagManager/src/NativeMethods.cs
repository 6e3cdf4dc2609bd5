/*
 * Windows API calls used by the program: the flashing tool launcher writes its INI entry with
 * WritePrivateProfileString, and the virtual keyboard loads its cursor file with
 * LoadCursorFromFile.
 */
using System;
using System.Runtime.InteropServices;

namespace TagManager
{
    internal static class NativeMethods
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool WritePrivateProfileString(string section, string key, string value, string file);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr LoadCursorFromFile(string fileName);
    }
}
