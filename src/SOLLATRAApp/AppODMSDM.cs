/*
 * Describes the ODMS R6 Dictation Module, located through two HKLM values under its Install key,
 * and checks for its running process. Process detection looks up processes named DictationModule.
 * AutoExit closes nothing and only reports whether that process is already gone, while AutoStartup
 * always reports success. ManualStartup launches DictationModule.exe from the installed folder
 * through a WindowAppHandler.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Threading;
using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Utility;

namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    class AppODMSDM : SOLLATRAAppBase, IProcessHandler
    {
        internal static AppODMSDM GetInstance()
        {
            return _singleInstance;
        }

        private static AppODMSDM _singleInstance = new AppODMSDM();
        private AppODMSDM()
            : base("ODMS Dictation Module",
                  new RegistryInfo(RegType.HKEY_LOCAL_MACHINE,
                      @"SOFTWARE\MINOZA\ODMSR6\Dictation Module\Install", "Path"),
                  new RegistryInfo(RegType.HKEY_LOCAL_MACHINE,
                      @"SOFTWARE\MINOZA\ODMSR6\Dictation Module\Install", "Version"),
                  "ODMS")
        {
        }

        #region IDSSApp implementation
        
        public override SOLLATRAProcessType GetConfirmExitTarget()
        {
            return SOLLATRAProcessType.DictationModule;
        }
        public override SOLLATRAProcessType GetAutoExitTarget()
        {
            return SOLLATRAProcessType.DM_Processes;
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
                // String equality here is ordinal and case-sensitive.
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
        /// Polls until the process disappears. A tryCount of 0 means one immediate check; otherwise
        /// it makes up to tryCount checks with waitTime ms sleeps and returns false as soon as one
        /// finds no process. Example: tryCount 3 and waitTime 500 return true only after three
        /// positive checks and about 1.5 seconds.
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
