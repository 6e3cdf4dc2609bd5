/*
 * Windows API calls used by the program: the flashing tool launcher writes its INI entry with
 * WritePrivateProfileString, and the virtual keyboard loads its cursor file with
 * LoadCursorFromFile. kernel32 exists only on Windows; elsewhere WritePrivateProfileString writes
 * the same INI entry itself (a bare file name goes to the Windows folder, %WINDIR%, as kernel32
 * does, or to the working folder when there is none).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace TagManager
{
    internal static class NativeMethods
    {
        private static readonly bool windows = Environment.OSVersion.Platform == PlatformID.Win32NT;

        internal static bool WritePrivateProfileString(string section, string key, string value, string file)
        {
            if (windows) return Native.WritePrivateProfileString(section, key, value, file);

            string path = Path.IsPathRooted(file) ? file : Path.Combine(Environment.GetEnvironmentVariable("WINDIR") ?? "", file);
            List<string> lines = File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
            int start = lines.FindIndex(l => l.Trim().Equals("[" + section + "]", StringComparison.OrdinalIgnoreCase));
            if (start < 0)
            {
                lines.Add("[" + section + "]");
                start = lines.Count - 1;
            }
            // The key is replaced inside its section, or added at the section's end.
            int end = lines.FindIndex(start + 1, l => l.TrimStart().StartsWith("["));
            if (end < 0) end = lines.Count;
            int at = lines.FindIndex(start + 1, end - start - 1, l => l.Split('=')[0].Trim().Equals(key, StringComparison.OrdinalIgnoreCase));
            if (at >= 0)
                lines[at] = key + "=" + value;
            else
                lines.Insert(end, key + "=" + value);
            File.WriteAllLines(path, lines);
            return true;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr LoadCursorFromFile(string fileName);

        private static class Native
        {
            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            [return: MarshalAs(UnmanagedType.Bool)]
            internal static extern bool WritePrivateProfileString(string section, string key, string value, string file);
        }
    }
}
