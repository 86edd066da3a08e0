/*
 * Makes a maximised borderless window fill the work area of its nearest monitor rather than the
 * whole screen. The method reads the MINMAXINFO that lParam points to, asks Windows for the
 * monitor's rectangles, and writes the adjusted structure back in place.
 */
using System;
using System.Runtime.InteropServices;

namespace Calvirel.BrabeLor.Utils
{
    /// <summary>
    /// Keeps a borderless window inside the work area of the monitor it is on (Windows only).
    /// </summary>
    public static class Monitor
    {
        private const int MONITOR_DEFAULTTONEAREST = 2;

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT { public int x; public int y; }

        /// <summary>
        /// The field order matches the native MINMAXINFO, because sequential layout maps it field
        /// by field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT { public int left; public int top; public int right; public int bottom; }

        [StructLayout(LayoutKind.Sequential)]
        private struct MONITORINFO
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags;
        }

        [DllImport("user32")]
        private static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

        [DllImport("user32")]
        private static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO lpmi);

        public static void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
            MONITORINFO info = new MONITORINFO();
            // GetMonitorInfo needs cbSize set to the structure's size before the call.
            info.cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            if (monitor != IntPtr.Zero && GetMonitorInfo(monitor, ref info))
            {
                // The maximised position is relative to the monitor's top-left, so a taskbar 40
                // pixels high at the top gives y = 40 on any monitor.
                mmi.ptMaxPosition.x = info.rcWork.left - info.rcMonitor.left;
                mmi.ptMaxPosition.y = info.rcWork.top - info.rcMonitor.top;
                mmi.ptMaxSize.x = info.rcWork.right - info.rcWork.left;
                mmi.ptMaxSize.y = info.rcWork.bottom - info.rcWork.top;
            }
            // The structure is written back even when no monitor was found, so its values stay
            // unchanged.
            Marshal.StructureToPtr(mmi, lParam, true);
        }
    }
}
