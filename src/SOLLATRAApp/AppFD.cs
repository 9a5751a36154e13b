/*
 * Singleton description of File Downloader. The base receives its display name, the
 * HKEY_LOCAL_MACHINE locations of its install path and version, and the code "FD". As a process
 * handler it only checks whether any process named FileDownloader is running. AutoExit reports
 * that check, and AutoStartup has nothing to do.
 */
using System;
using System.Diagnostics;
using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Utility;

namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    /// <summary>
    /// File Downloader. Like SCP it is never ended or started by the installer; AutoExit only
    /// succeeds once it is closed.
    /// </summary>
    class AppFD : SOLLATRAAppBase, IProcessHandler
    {
        internal static AppFD GetInstance()
        {
            return _singleInstance;
        }

        /// <summary>
        /// Created during static initialization, so GetInstance always returns this one object.
        /// </summary>
        private static AppFD _singleInstance = new AppFD();
        private AppFD()
            : base("File Downloader",
                  new RegistryInfo(RegType.HKEY_LOCAL_MACHINE,
                      @"SOFTWARE\MINOZA\FileDownloader\Install", "Path"),
                  new RegistryInfo(RegType.HKEY_LOCAL_MACHINE,
                      @"SOFTWARE\MINOZA\FileDownloader\Install", "Version"),
                  "FD")
        {
        }

        /// <summary>
        /// Asking the user to close targets only FileDownloader, while AutoExit covers the wider
        /// FD_Processes group.
        /// </summary>
        public override SOLLATRAProcessType GetConfirmExitTarget()
        {
            return SOLLATRAProcessType.FileDownloader;
        }
        public override SOLLATRAProcessType GetAutoExitTarget()
        {
            return SOLLATRAProcessType.FD_Processes;
        }

        public bool ExistsProcess()
        {
            // GetProcessesByName takes the name without ".exe" and counts every matching process
            // on the local machine, whichever user started it.
            return Process.GetProcessesByName("FileDownloader").Length > 0;
        }

        public bool AutoExit()
        {
            // While the process runs this returns false, so the step counts as failed rather than
            // ending the process.
            return !ExistsProcess();
        }

        public bool AutoStartup()
        {
            // Reports success because the installer never stopped anything that it would now need
            // to start.
            return true;
        }
    }
}
