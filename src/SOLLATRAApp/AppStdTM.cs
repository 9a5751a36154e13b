/*
 * Describes the Standard Transcription Module through a single shared instance that also serves as
 * its process handler. The registry locations of its path and version go to SOLLATRAAppBase. The
 * exit targets name the module for confirmation and its process set for automatic exit.
 */
using System;
using System.Diagnostics;


using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Utility;
using Minoza.SOLLATRA.PatchInstaller.Data;


namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    class AppStdTM : SOLLATRAAppBase, IDSSApp, IProcessHandler
    {
        /// <summary>
        /// Created during type initialisation, so GetInstance always returns this same object.
        /// </summary>
        private static AppStdTM _singleInstance = new AppStdTM();


        internal static AppStdTM GetInstance()
        {
            return _singleInstance;
        }



        AppStdTM()
            : base("Standard Transcription Module",
                    new RegistryInfo(RegType.HKEY_LOCAL_MACHINE, @"SOFTWARE\MINOZA\SOLLATRAPlayerStandard\Transcription Module\Install", "Path"),
                    new RegistryInfo(RegType.HKEY_LOCAL_MACHINE, @"SOFTWARE\MINOZA\SOLLATRAPlayerStandard\Transcription Module\Install", "Version"),
                    "SOLLATRAPlayerStandard")
        {
        }


        public override SOLLATRAProcessType GetConfirmExitTarget()
        {
            return SOLLATRAProcessType.Std_TranscriptionModule;
        }

        public override SOLLATRAProcessType GetAutoExitTarget()
        {
            return SOLLATRAProcessType.StdTM_Processes;
        }


        public bool ExistsProcess()
        {
            string procName = @"TranscriptionModule";
            Process[] proc = Process.GetProcessesByName(procName);

            foreach (Process p in proc)
            {
                // Matches the process name TranscriptionModule exactly, whichever installed
                // product started it.
                if (p.ProcessName == procName)
                {
                    return true;
                }
            }

            return false;
        }



        public bool AutoExit()
        {
            // Stops nothing: it reports success only when no TranscriptionModule process is
            // running, and AutoStartup likewise just returns true.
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
