/*
 * Describes the ODMS R7 Transcription Module, found through the Path and Version values under its
 * HKLM Install key, and watches its process. Process checks look for TranscriptionModule. AutoExit
 * closes nothing and only returns true once that process is gone, and AutoStartup always succeeds.
 * ManualStartup starts TranscriptionModule.exe from the installed folder through a
 * WindowAppHandler.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Threading;
using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Utility;

namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    class AppODMSR7TM : SOLLATRAAppBase, IProcessHandler
    {
        internal static AppODMSR7TM GetInstance()
        {
            return _singleInstance;
        }

        private static AppODMSR7TM _singleInstance = new AppODMSR7TM();
        private AppODMSR7TM()
            : base("ODMS R7 Transcription Module",
                  new RegistryInfo(RegType.HKEY_LOCAL_MACHINE,
                      @"SOFTWARE\MINOZA\ODMSR7\Transcription Module\Install", "Path"),
                  new RegistryInfo(RegType.HKEY_LOCAL_MACHINE,
                      @"SOFTWARE\MINOZA\ODMSR7\Transcription Module\Install", "Version"),
                  "ODMS")
        {
        }

        #region IDSSApp implementation
        
        public override SOLLATRAProcessType GetConfirmExitTarget()
        {
            return SOLLATRAProcessType.R7_TranscriptionModule;
        }
        public override SOLLATRAProcessType GetAutoExitTarget()
        {
            return SOLLATRAProcessType.R7TM_Processes;
        }

        #endregion

        #region IProcessHandler implementation

        private static readonly string execName = "TranscriptionModule.exe";
        private WindowAppHandler appHandler = new WindowAppHandler();

        public bool ExistsProcess()
        {
            string target = "TranscriptionModule";
            Process[] procList = Process.GetProcessesByName(target);
            foreach (Process proc in procList)
            {
                // Ordinal, case-sensitive match on the process name.
                if (proc.ProcessName == target)
                {
                    return true;
                }
            }
            return false;
        }

        public bool AutoExit()
        {
            if (!ExistsProcess())
            {
                return true;
            }
            return false;
        }

        public bool AutoStartup()
        {
            return true;
        }

        public bool ManualStartup()
        {
            // If GetInstalledPath returns an empty string, Path.Combine yields just
            // TranscriptionModule.exe.
            string argFile = Path.Combine(GetInstalledPath(), execName);
            return appHandler.ManualStartup(argFile, null);
        }
        /// <summary>
        /// A tryCount of 0 means one immediate check. Otherwise it makes up to tryCount checks with
        /// a waitTime ms sleep after each, returning false at the first check without the process.
        /// Example: tryCount 2 and waitTime 1000 return true after two positive checks and about
        /// two seconds of sleep.
        /// </summary>
        public bool CheckExistsProcess(uint tryCount, int waitTime)
        {
            if (tryCount == 0) return ExistsProcess();

            for (int i = 0; i < tryCount; i++)
            {
                if (!ExistsProcess()) return false;
                Thread.Sleep(waitTime);
            }
            return true;
        }

        #endregion
    }
}
