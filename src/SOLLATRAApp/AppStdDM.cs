using System;
using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Utility;

namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    /// <summary>
    /// The class for STD-DM.
    /// </summary>
    internal class AppStdDM : SOLLATRAAppBase, IProcessHandler
    {
        /// <summary>
        /// The variable for the single instance.
        /// </summary>
        private static readonly AppStdDM _singleInstance = new AppStdDM();

        /// <summary>
        /// Get the single instance.
        /// </summary>
        /// <returns>The instance of the class.</returns>
        internal static AppStdDM GetInstance()
        {
            return _singleInstance;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        private AppStdDM()
            : base(
                   "Standard Dictation Module",
                   new RegistryInfo(RegType.HKEY_LOCAL_MACHINE, "SOFTWARE\\MINOZA\\SOLLATRAPlayerStandard\\Dictation Module\\Install", "Path"),
                   new RegistryInfo(RegType.HKEY_LOCAL_MACHINE, "SOFTWARE\\MINOZA\\SOLLATRAPlayerStandard\\Dictation Module\\Install", "Version"),
                   "SOLLATRAPlayerStandard")
        {
        }

        /// <summary>
        /// Get the enum value of the confirmation-exit processes.
        /// </summary>
        /// <returns>The SOLLATRA process enum value.</returns>
        public override SOLLATRAProcessType GetConfirmExitTarget()
        {
            // The confirmation target is the dictation module alone, while the automatic-exit
            // target covers the wider set of its processes.
            return SOLLATRAProcessType.Std_DictationModule;
        }

        /// <summary>
        /// Get the enum value of the automatic-exit processes.
        /// </summary>
        /// <returns>The SOLLATRA process enum value.</returns>
        public override SOLLATRAProcessType GetAutoExitTarget()
        {
            return SOLLATRAProcessType.StdDM_Processes;
        }

        /// <summary>
        /// Checks whether the dictation module process is running.
        /// </summary>
        /// <returns>True (Running) or False (Not running)</returns>
        public bool ExistsProcess()
        {
            // The match is exact and case-sensitive against Process.ProcessName, which carries no
            // ".exe" extension, so any running process with exactly this name counts, whatever its
            // path or session.
            String processName = "DictationModule";
            // GetProcessesByName returns a snapshot, leaving out a process that ends while it is
            // taken; a process that starts after this call is not seen, so a false result does not
            // guarantee the module stays closed.
            System.Diagnostics.Process[] procs = System.Diagnostics.Process.GetProcessesByName(processName);
            foreach (System.Diagnostics.Process proc in procs)
            {
                if (proc.ProcessName == processName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Executes an additional process on exit.
        /// </summary>
        /// <returns>True if the dictation module process is not running.</returns>
        public bool AutoExit()
        {
            // Returns true only when no process named "DictationModule" is running, so the caller
            // may proceed; true is not a report that anything was closed.
            if (ExistsProcess() == false)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Executes an additional process on startup.
        /// </summary>
        /// <returns>Always returns true.</returns>
        public bool AutoStartup()
        {
            return true;
        }
    }
}
