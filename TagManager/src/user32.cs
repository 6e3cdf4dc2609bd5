/*
 * The user32.dll calls the virtual keyboard uses to pick a target window and bring it to the
 * front. They exist only on Windows. Elsewhere the mouse capture falls back to the managed
 * Control.Capture of this program's own control, and the calls about other programs' windows
 * find none (zero handles, false), so the page still opens and shows its own messages.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Lannelin.Common.Win32Interface
{
    /// <summary>
    /// Each wrapper below chooses, on every call, between the user32.dll entry point and a
    /// fallback. Off Windows, the only capture state is the control recorded in captured. Calls
    /// that concern windows in general answer with zero handles, zero counts or false.
    /// </summary>
    public static class user32
    {
        /// <summary>
        /// These values are passed to the native ShowWindow as its integer show command, so each
        /// member's number must stay as written.
        /// </summary>
        public enum ShowWindowState
        {
            Hide = 0,
            ShowNormal = 1,
            ShowMinimized = 2,
            ShowMaximized = 3,
            ShowNoActivate = 4,
            Show = 5,
            Minimize = 6,
            ShowMinNoActive = 7,
            ShowNA = 8,
            Restore = 9
        }

        /// <summary>
        /// The platform is read once, when the class is first used. Every wrapper below branches on
        /// this flag.
        /// </summary>
        private static readonly bool windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
        /// <summary>
        /// Control holding the managed capture where user32 is not available.
        /// </summary>
        private static Control captured = null;

        /// <summary>
        /// Off Windows, this records the control of this program that owns hWnd and turns on its
        /// managed Capture. It returns hWnd when such a control exists, and otherwise the handle
        /// that held capture before (IntPtr.Zero if none).
        /// </summary>
        public static IntPtr SetCapture(IntPtr hWnd)
        {
            if (windows) return Native.SetCapture(hWnd);
            // The previous holder must be read before captured is overwritten, since GetCapture
            // reports from that field.
            IntPtr previous = GetCapture();
            captured = Control.FromHandle(hWnd);
            if (captured != null) captured.Capture = true;
            return captured != null ? hWnd : previous;
        }

        public static IntPtr GetCapture()
        {
            if (windows) return Native.GetCapture();
            // The recorded control counts only while its Capture is still true. Once that flag is
            // cleared elsewhere, this reports IntPtr.Zero even though captured is still set.
            return (captured != null && captured.Capture) ? captured.Handle : IntPtr.Zero;
        }

        public static bool ReleaseCapture()
        {
            if (windows) return Native.ReleaseCapture();
            // With nothing recorded there is nothing to release, so false is returned. Otherwise
            // both the Capture flag and the record are cleared.
            if (captured == null) return false;
            captured.Capture = false;
            captured = null;
            return true;
        }

        public static IntPtr WindowFromPoint(Point point)
        {
            return windows ? Native.WindowFromPoint(point) : IntPtr.Zero;
        }

        public static int GetWindowThreadProcessId(IntPtr hWnd, out int processId)
        {
            if (windows) return Native.GetWindowThreadProcessId(hWnd, out processId);
            // Off Windows, processId is set to -1 and the thread id to 0. Callers can tell from
            // these values that no window was found.
            processId = -1;
            return 0;
        }

        public static int GetClassName(IntPtr hWnd, StringBuilder className, int maxCount)
        {
            // Off Windows, className is left untouched and the reported length is 0.
            return windows ? Native.GetClassName(hWnd, className, maxCount) : 0;
        }

        public static bool IsIconic(IntPtr hWnd)
        {
            // The && short-circuits, so Native is never called and user32.dll is never looked up
            // when the flag is false. The same holds for the three wrappers that follow.
            return windows && Native.IsIconic(hWnd);
        }

        public static bool ShowWindow(IntPtr hWnd, ShowWindowState state)
        {
            return windows && Native.ShowWindow(hWnd, state);
        }

        public static bool BringWindowToTop(IntPtr hWnd)
        {
            return windows && Native.BringWindowToTop(hWnd);
        }

        public static bool SetForegroundWindow(IntPtr hWnd)
        {
            return windows && Native.SetForegroundWindow(hWnd);
        }

        /// <summary>
        /// Reached only through the platform checks above, so these imports are bound only on
        /// Windows.
        /// </summary>
        private static class Native
        {
            [DllImport("user32.dll")]
            public static extern IntPtr SetCapture(IntPtr hWnd);

            [DllImport("user32.dll")]
            public static extern IntPtr GetCapture();

            [DllImport("user32.dll")]
            public static extern bool ReleaseCapture();

            [DllImport("user32.dll")]
            public static extern IntPtr WindowFromPoint(Point point);

            [DllImport("user32.dll")]
            public static extern int GetWindowThreadProcessId(IntPtr hWnd, out int processId);

            /// <summary>
            /// CharSet.Auto lets the marshaller choose the entry point and string width, and fills
            /// the StringBuilder with the class name.
            /// </summary>
            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern int GetClassName(IntPtr hWnd, StringBuilder className, int maxCount);

            [DllImport("user32.dll")]
            public static extern bool IsIconic(IntPtr hWnd);

            [DllImport("user32.dll")]
            public static extern bool ShowWindow(IntPtr hWnd, ShowWindowState state);

            [DllImport("user32.dll")]
            public static extern bool BringWindowToTop(IntPtr hWnd);

            [DllImport("user32.dll")]
            public static extern bool SetForegroundWindow(IntPtr hWnd);
        }
    }
}
