using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace AuroraUIComponent.Util.WindowAPI
{
    public static class WindowUtil
    {
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        private const int SW_RESTORE = 9;

        /// <summary>
        /// Brings an Explorer window that already shows the folder to the front, or opens a new one. Safe to call
        /// off the UI thread.
        /// </summary>
        public static void OpenOrActivateFolder(string folder)
        {
            // Both sides are trimmed, so "C:\logs\" and "C:\logs" compare equal.
            string path = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar);
            Type shellType = Type.GetTypeFromProgID("Shell.Application");
            // Without the Shell.Application ProgID, the search is skipped and a new window opens.
            if (shellType != null)
            {
                dynamic shell = Activator.CreateInstance(shellType);
                foreach (dynamic window in shell.Windows())
                {
                    string url = window?.LocationURL;
                    // Windows without a file location are skipped.
                    if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || !uri.IsFile)
                        continue;
                    if (string.Equals(uri.LocalPath.TrimEnd(Path.DirectorySeparatorChar), path, StringComparison.OrdinalIgnoreCase))
                    {
                        IntPtr hWnd = new IntPtr((long)window.HWND);
                        // SW_RESTORE brings a minimised window back before it takes focus.
                        ShowWindow(hWnd, SW_RESTORE);
                        SetForegroundWindow(hWnd);
                        return;
                    }
                }
            }
            // The quotes keep a path with spaces as one argument.
            Process.Start("explorer.exe", $"\"{path}\"");
        }
    }
}
