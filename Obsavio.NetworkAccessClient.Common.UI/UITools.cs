using System;
using System.Runtime.InteropServices;

namespace Obsavio.NetworkAccessClient.Common.UI
{
    /// <summary>
    /// Finds and raises the top-level window of another instance by its title (Win32).
    /// </summary>
    public static class UITools
    {
        private const int SW_RESTORE = 9;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessageW(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// IntPtr.Zero when no top-level window has that title.
        /// </summary>
        public static IntPtr GetWindowHandle(string windowTitle)
        {
            return FindWindow(null, windowTitle);
        }

        /// <summary>
        /// Restores the window if it is minimized and puts it in front; false when none has that
        /// title.
        /// </summary>
        public static bool BringWindowToFront(string windowTitle)
        {
            IntPtr handle = GetWindowHandle(windowTitle);
            if (handle == IntPtr.Zero)
                return false;
            if (IsIconic(handle))
                ShowWindow(handle, SW_RESTORE);
            return SetForegroundWindow(handle);
        }

        public static IntPtr SendMessage(IntPtr windowHandle, int message, int wParam, IntPtr lParam)
        {
            return SendMessageW(windowHandle, message, new IntPtr(wParam), lParam);
        }
    }
}
