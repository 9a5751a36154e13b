/*
 * Describes the Express edition through a single shared instance that also acts as its process
 * handler. Path and version come from the registry via SOLLATRAAppBase. The DM and TM application
 * entries widen the set of processes to confirm before exit, and either one being installed rules
 * Express out as installed. The process handling only detects a running ODMSExp process and never
 * stops or starts one.
 */
using System;
using System.Diagnostics;


using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Data;
using Minoza.SOLLATRA.PatchInstaller.Utility;



namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    class AppExpress : SOLLATRAAppBase, IDSSApp, IProcessHandler
    {
        private static AppExpress _singleInstance = new AppExpress();


        internal static AppExpress GetInstance()
        {
            return _singleInstance;
        }






        IDSSApp appDM = AppBuilder.GetAppInfo(SOLLATRAAppType.ODMS_DM);
        IDSSApp appTM = AppBuilder.GetAppInfo(SOLLATRAAppType.ODMS_TM);




        AppExpress()
            : base("ODMS Express",
                    new RegistryInfo(RegType.HKEY_LOCAL_MACHINE, @"SOFTWARE\MINOZA\ODMSExpress\Install", "Path"),
                    new RegistryInfo(RegType.HKEY_LOCAL_MACHINE, @"SOFTWARE\MINOZA\ODMSExpress\Install", "Version"),
                    "EXP")
        {
        }


        public override SOLLATRAProcessType GetConfirmExitTarget()
        {
            return this.appDM.GetConfirmExitTarget() | this.appTM.GetConfirmExitTarget() | SOLLATRAProcessType.ODMS_Express;
        }


        public override SOLLATRAProcessType GetAutoExitTarget()
        {
            return SOLLATRAProcessType.EXP_Processes;
        }


        /// <summary>
        /// インストールされているかどうか判定
        /// </summary>
        /// <returns>
        /// true：          インストールされていたら
        /// false：         インストールされていなかったら
        /// </returns>
        public override bool IsInstalled()
        {
            string path = this.GetInstalledPath();
            Version ver = this.GetVersion();

            if (!String.IsNullOrEmpty(path) && ver > new Version(0, 0, 0, 0))
            {
                if (this.appDM.IsInstalled() || this.appTM.IsInstalled())
                {
                    return false;
                }
                return true;
            }

            return false;
        }





        public bool ExistsProcess()
        {
            string procName = @"ODMSExp";
            Process[] proc = Process.GetProcessesByName(procName);

            foreach( Process p in proc )
            {
                // The name is compared exactly, as a second check on the processes
                // GetProcessesByName returned.
                if ( p.ProcessName == procName )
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
    }
}
