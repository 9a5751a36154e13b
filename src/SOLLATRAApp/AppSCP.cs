/*
 * Describes the ODMS R6 System Configuration Program, found through the Path and Version values
 * under its HKLM Install key, and detects its running process. Both the confirm-exit and auto-exit
 * targets are the program itself. As in the module handlers, AutoExit stops nothing: it returns
 * true only when no process named SystemConfigurationProgram is running. AutoStartup always
 * reports success.
 */
using System;
using System.IO;
using System.Diagnostics;
using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Utility;

namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    class AppSCP : SOLLATRAAppBase, IProcessHandler
    {
        internal static AppSCP GetInstance()
        {
            return _singleInstance;
        }

        /// <summary>
        /// Created once during type initialisation and returned by every GetInstance call.
        /// </summary>
        private static AppSCP _singleInstance = new AppSCP();
        private AppSCP()
            : base("System Configuration Program",
                  new RegistryInfo(RegType.HKEY_LOCAL_MACHINE,
                      @"SOFTWARE\MINOZA\ODMSR6\System Configuration Program\Install", "Path"),
                  new RegistryInfo(RegType.HKEY_LOCAL_MACHINE,
                      @"SOFTWARE\MINOZA\ODMSR6\System Configuration Program\Install", "Version"),
                  "SCP")
        {
        }
        #region IDSSApp implementation

        public override SOLLATRAProcessType GetConfirmExitTarget()
        {
            return SOLLATRAProcessType.SystemConfigurationProgram;
        }
        public override SOLLATRAProcessType GetAutoExitTarget()
        {
            return SOLLATRAProcessType.SystemConfigurationProgram;
        }

        #endregion

        #region IProcessHandler implementation
        
        public bool ExistsProcess()
        {
            string target = "SystemConfigurationProgram";
            // The list is filtered by name here and again by exact comparison below, so any
            // process with that exact name makes the program count as running.
            Process[] procList = Process.GetProcessesByName(target);
            foreach (Process proc in procList)
            {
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
        
        #endregion
    }
}
