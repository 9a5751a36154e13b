/*
 * Describes installed applications and controls their processes. SOLLATRAAppBase reads an
 * application's install path and version from two registry locations on first request and caches
 * them. AppODMSTM adds process checks by process name, and ProcUpdateManager controls a
 * window-based process through WindowAppHandler. Both ProcUpdateManager and AppODMSTM expose a
 * single static instance created by a field initializer.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Utility;

namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    /// <summary>
    /// Finds the update manager by its window title, asks it to close by sending closeMsg to that
    /// window, and starts it from the ODMS application's install folder.
    /// </summary>
    class ProcUpdateManager : IProcessHandler
    {
        private static ProcUpdateManager _singleInstance = new ProcUpdateManager();
        private static readonly string windowName = "SOLLATRAUpdateManager_R5";
        private static readonly uint closeMsg = 0x0411;
        private static readonly string execName = "UpdateManager.exe";

        private WindowAppHandler appHandler = new WindowAppHandler();

        private ProcUpdateManager()
        {
            // do nothing
        }

        internal static ProcUpdateManager GetInstance()
        {
            return _singleInstance;
        }

        public bool ExistsProcess()
        {
            return appHandler.ExistsWindow(windowName);
        }

        public bool AutoExit()
        {
            return appHandler.AutoExit(windowName, closeMsg);
        }

        public bool AutoStartup()
        {
            IDSSApp appInfo = AppBuilder.GetAppInfo(SOLLATRAAppType.ODMS);
            // With an empty ODMS install path, the combined path is just execName.
            string execPath = Path.Combine(appInfo.GetInstalledPath(), execName);
            return appHandler.AutoStartup(execPath, null);
        }
    }

    class SOLLATRAAppBase : IDSSApp
    {
        private string _applicationName;
        private RegistryInfo _installReg;
        private RegistryInfo _versionReg;
        private string _backupFolderName;

        private string _appInstalledPath;
        private Version _appVersion;

        internal SOLLATRAAppBase(string appName, RegistryInfo instReg, RegistryInfo verReg, string backupFolder)
        {
            _applicationName = appName;
            _installReg = instReg;
            _versionReg = verReg;
            _backupFolderName = backupFolder;
        }

        public string GetApplicationName()
        {
            return _applicationName;
        }

        public virtual bool IsInstalled()
        {
            String path = this.GetInstalledPath();
            Version ver = this.GetVersion();

            if (!String.IsNullOrEmpty(path) && ver > new Version(0, 0, 0, 0))
            {
                return true;
            }

            return false;
        }

        public string GetInstalledPath()
        {
            // Only a non-empty value is cached, so a missing registry entry is read again on every
            // call.
            if (String.IsNullOrEmpty(_appInstalledPath))
            {
                _appInstalledPath = RegistryAccessor<string>.GetRegistryValue(_installReg, String.Empty);
            }

            return _appInstalledPath;
        }

        public virtual Version GetVersion()
        {
            // The fallback version is cached as well, so later calls do not read the registry
            // again.
            if (_appVersion == null)
            {
                try
                {
                    string regValue = RegistryAccessor<string>.GetRegistryValue(_versionReg, String.Empty);
                    _appVersion = new Version(regValue);
                }
                catch
                {
                    _appVersion = new Version();
                }
            }

            return _appVersion;
        }

        public virtual string GetBackupFolderName()
        {
            return _backupFolderName;
        }

        /// <summary>
        /// pathDef is ignored: every token mapped to this application expands to its install path.
        /// </summary>
        public virtual string ExpandPathDefinition(string pathDef)
        {
            return GetInstalledPath();
        }

        public virtual SOLLATRAProcessType GetConfirmExitTarget()
        {
            return SOLLATRAProcessType.None;
        }

        public virtual SOLLATRAProcessType GetAutoExitTarget()
        {
            return SOLLATRAProcessType.None;
        }
    }

    class AppODMSTM : SOLLATRAAppBase, IProcessHandler
    {
        private static AppODMSTM _singleInstance = new AppODMSTM();
        private static readonly string execName = "TranscriptionModule.exe";

        internal static AppODMSTM GetInstance()
        {
            return _singleInstance;
        }

        private WindowAppHandler appHandler = new WindowAppHandler();

        private AppODMSTM()
            : base("ODMS Transcription Module",
                new RegistryInfo(RegType.HKEY_LOCAL_MACHINE, @"SOFTWARE\MINOZA\ODMSR6\Transcription Module\Install", "Path"),
                new RegistryInfo(RegType.HKEY_LOCAL_MACHINE, @"SOFTWARE\MINOZA\ODMSR6\Transcription Module\Install", "Version"),
                @"ODMS")
        {
        }

        public override SOLLATRAProcessType GetConfirmExitTarget()
        {
            return SOLLATRAProcessType.TranscriptionModule;
        }

        public override SOLLATRAProcessType GetAutoExitTarget()
        {
            return SOLLATRAProcessType.TM_Processes;
        }

        public bool ExistsProcess()
        {
            const string PROCNAME = "TranscriptionModule";
            Process[] procArray = Process.GetProcessesByName(PROCNAME);

            foreach (Process proc in procArray)
            {
                if (proc.ProcessName == PROCNAME)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Never closes the process; it reports success only when the module is not running.
        /// </summary>
        public bool AutoExit()
        {
            // AppODMSTM is manual exit only --> return true only if the process is not running
            if (!ExistsProcess())
            {
                return true; // not exists
            }

            return false;
        }

        public bool AutoStartup()
        {
            // AppODMSTM is manual startup only --> always return true
            return true;
        }

        public bool ManualStartup()
        {
            string execPath = Path.Combine(this.GetInstalledPath(), execName);
            return appHandler.ManualStartup(execPath, null);
        }

        /// <summary>
        /// A tryCount of 0 means a single check. Otherwise it checks up to tryCount times, returns
        /// false as soon as the process is gone, and sleeps waitTime ms after each positive check.
        /// For example, 3 tries at 500 ms wait up to 1500 ms before returning true.
        /// </summary>
        public bool CheckExistsProcess(uint tryCount, int waitTime)
        {
            if (tryCount == 0)
            {
                return ExistsProcess();
            }

            for (int i = 0; i < tryCount; i++)
            {
                if (!ExistsProcess())
                {
                    return false;
                }

                System.Threading.Thread.Sleep(waitTime);
            }

            return true;
        }
    }

}
