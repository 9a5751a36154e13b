/*
 * Describes the ODMS R7 Dictation Module, found through the Path and Version values under its HKLM
 * Install key, and watches its process. It looks for processes named DictationModule, the same
 * name the R6 Dictation Module handler uses, so a running instance of either satisfies both.
 * AutoExit terminates nothing and only reports that no such process is running; AutoStartup always
 * succeeds.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Threading;
using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Utility;

namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    class AppODMSR7DM : SOLLATRAAppBase, IProcessHandler
    {
        internal static AppODMSR7DM GetInstance()
        {
            return _singleInstance;
        }

        private static AppODMSR7DM _singleInstance = new AppODMSR7DM();
        private AppODMSR7DM()
            : base("ODMS R7 Dictation Module",
                  new RegistryInfo(RegType.HKEY_LOCAL_MACHINE,
                      @"SOFTWARE\MINOZA\ODMSR7\Dictation Module\Install", "Path"),
                  new RegistryInfo(RegType.HKEY_LOCAL_MACHINE,
                      @"SOFTWARE\MINOZA\ODMSR7\Dictation Module\Install", "Version"),
                  "ODMS")
        {
        }

        #region IDSSApp implementation
        
        public override SOLLATRAProcessType GetConfirmExitTarget()
        {
            return SOLLATRAProcessType.R7_DictationModule;
        }
        public override SOLLATRAProcessType GetAutoExitTarget()
        {
            return SOLLATRAProcessType.R7DM_Processes;
        }

        #endregion

        #region IProcessHandler implementation

        private static readonly string execName = "DictationModule.exe";
        private WindowAppHandler appHandler = new WindowAppHandler();

        public bool ExistsProcess()
        {
            string target = "DictationModule";
            Process[] procList = Process.GetProcessesByName(target);
            foreach (Process proc in procList)
            {
                // The equality test is ordinal and case-sensitive.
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
            // DictationModule.exe.
            string argFile = Path.Combine(GetInstalledPath(), execName);
            return appHandler.ManualStartup(argFile, null);
        }
        /// <summary>
        /// A tryCount of 0 means a single immediate check. Otherwise it makes up to tryCount checks
        /// separated by waitTime ms and returns false at the first check that finds no process.
        /// Example: tryCount 4 and waitTime 250 return true after four positive checks and about
        /// one second.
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
