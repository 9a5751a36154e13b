/*
 * Singleton description of DeviceDetector4. The base receives its display name, the
 * HKEY_LOCAL_MACHINE locations of its install path and version, and the code "DD4". As a process
 * handler it only checks whether any process named DeviceDetector is running. AutoExit reports
 * that check, and AutoStartup has nothing to do.
 */
using System;
using System.Diagnostics;
using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Utility;

namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    /// <summary>
    /// DeviceDetector4. Like SCP it is never ended or started by the installer; AutoExit only
    /// succeeds once it is closed.
    /// </summary>
    class AppDD4 : SOLLATRAAppBase, IProcessHandler
    {
        internal static AppDD4 GetInstance()
        {
            return _singleInstance;
        }

        /// <summary>
        /// Created during static initialization, so GetInstance always returns this one object.
        /// </summary>
        private static AppDD4 _singleInstance = new AppDD4();
        private AppDD4()
            : base("DeviceDetector4",
                  new RegistryInfo(RegType.HKEY_LOCAL_MACHINE,
                      @"SOFTWARE\MINOZA\DeviceDetector4\Install", "Path"),
                  new RegistryInfo(RegType.HKEY_LOCAL_MACHINE,
                      @"SOFTWARE\MINOZA\DeviceDetector4\Install", "Version"),
                  "DD4")
        {
        }

        /// <summary>
        /// Asking the user to close targets only DeviceDetector4, while AutoExit covers the wider
        /// DD4_Processes group.
        /// </summary>
        public override SOLLATRAProcessType GetConfirmExitTarget()
        {
            return SOLLATRAProcessType.DeviceDetector4;
        }
        public override SOLLATRAProcessType GetAutoExitTarget()
        {
            return SOLLATRAProcessType.DD4_Processes;
        }

        public bool ExistsProcess()
        {
            // GetProcessesByName takes the name without ".exe" and counts every matching process
            // on the local machine, whichever user started it.
            return Process.GetProcessesByName("DeviceDetector").Length > 0;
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
