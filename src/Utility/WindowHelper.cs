/*
 * Wraps two user32 calls and a process start so that each failure is logged through LogHelper and
 * becomes a plain result, IntPtr.Zero or false, instead of an exception. The handle that
 * FindWindow returns is the kind that PostMessage takes.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Minoza.SOLLATRA.PatchInstaller.Utility
{
    /// <summary>
    /// ウィンドウの検索、メッセージ送信、アプリケーションの起動を行う
    /// </summary>
    static class WindowHelper
    {
        /// <summary>
        /// The top-level window of that name, or IntPtr.Zero when there is none or it cannot be
        /// told.
        /// </summary>
        internal static IntPtr FindWindow(string windowName)
        {
            try
            {
                // A null class name lets a window of any class match, so only the title decides.
                return FindWindow(null, windowName);
            }
            catch (Exception ex)
            {
                LogHelper.outErrorLog(ex, "WindowHelper.FindWindow caught an exception!");
                return IntPtr.Zero;
            }
        }

        internal static bool PostMessage(IntPtr hWnd, uint msg)
        {
            try
            {
                // Both message parameters are zero, so only messages that need no arguments go
                // through here. PostMessage queues the message and returns without waiting for the
                // window to handle it.
                return PostMessage(hWnd, msg, IntPtr.Zero, IntPtr.Zero);
            }
            catch (Exception ex)
            {
                LogHelper.outErrorLog(ex, "WindowHelper.PostMessage caught an exception!");
                return false;
            }
        }

        internal static bool StartWindowApp(string path, string args)
        {
            try
            {
                // True means only that Start did not throw. The new process is not awaited, and
                // disposing the Process frees this handle while the program keeps running. A null
                // from Start is skipped and still counts as success.
                Process proc = Process.Start(path, args);
                if (proc != null)
                {
                    proc.Dispose();
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.outErrorLog(ex, String.Format("WindowHelper.StartWindowApp failed.[{0}]", path));
                return false;
            }
        }

        [DllImport("user32", SetLastError = true)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32", SetLastError = true)]
        private static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
    }
}
