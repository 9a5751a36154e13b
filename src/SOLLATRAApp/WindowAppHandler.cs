using System;
using System.Threading;
using Minoza.SOLLATRA.PatchInstaller.Utility;

namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    /// <summary>
    /// Closes a program through its window before patching and starts it again afterwards, but
    /// only if this handler closed it.
    /// </summary>
    class WindowAppHandler
    {
        /// <summary>
        /// AutoExit waits up to this many checks, 250 ms apart, for the window to go.
        /// </summary>
        private const int ExitWaitCount = 40;

        private bool _exitDone = false;

        internal bool ExistsWindow(string windowName)
        {
            return WindowHelper.FindWindow(windowName) != IntPtr.Zero;
        }

        internal bool AutoExit(string windowName, uint closeMsg)
        {
            IntPtr hWnd = WindowHelper.FindWindow(windowName);
            if (hWnd == IntPtr.Zero)
            {
                return true;
            }
            if (WindowHelper.PostMessage(hWnd, closeMsg))
            {
                for (int i = 0; i < ExitWaitCount; i++)
                {
                    Thread.Sleep(250);
                    if (!ExistsWindow(windowName))
                    {
                        _exitDone = true;
                        return true;
                    }
                }
            }
            LogHelper.outErrorLog(String.Format("Window did not close.[{0}]", windowName));
            return false;
        }

        internal bool AutoStartup(string execPath, string args)
        {
            if (_exitDone)
            {
                return ManualStartup(execPath, args);
            }
            return true;
        }

        internal bool ManualStartup(string execPath, string args)
        {
            return WindowHelper.StartWindowApp(execPath, args);
        }
    }
}
