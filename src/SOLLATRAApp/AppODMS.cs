/*
 * Combines the ODMS Dictation Module and Transcription Module entries into one app. Path and
 * version come from the Dictation Module when it is installed, otherwise from the Transcription
 * Module, otherwise they are empty and 0.0.0.0. The app counts as installed if either module is.
 */
using System;
using Minoza.SOLLATRA.PatchInstaller.Common;

namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    class AppODMS : IDSSApp
    {
        internal static AppODMS GetInstance()
        {
            return _singleInstance;
        }

        private static AppODMS _singleInstance = new AppODMS();
        private AppODMS()
        {
        }
        #region IDSSApp実装

        private IDSSApp appDM = AppBuilder.GetAppInfo(SOLLATRAAppType.ODMS_DM);
        private IDSSApp appTM = AppBuilder.GetAppInfo(SOLLATRAAppType.ODMS_TM);
        /// <summary>
        /// Used only for the confirm-exit flags; it does not affect installation state, path or
        /// version.
        /// </summary>
        private IDSSApp appEXP = AppBuilder.GetAppInfo(SOLLATRAAppType.EXP);

        public string GetInstalledPath()
        {
            // Example: with both modules installed, the Dictation Module path wins.
            if (appDM.IsInstalled()) return appDM.GetInstalledPath();
            if (appTM.IsInstalled()) return appTM.GetInstalledPath();
            return String.Empty;
        }
        public virtual string GetBackupFolderName()
        {
            return "ODMS";
        }
        public string ExpandPathDefinition(string pathDef)
        {
            return GetInstalledPath();
        }

        public Version GetVersion()
        {
            if (appDM.IsInstalled()) return appDM.GetVersion();
            if (appTM.IsInstalled()) return appTM.GetVersion();
            return new Version(0, 0, 0, 0);
        }

        public bool IsInstalled()
        {
            return (appDM.IsInstalled() || appTM.IsInstalled());
        }

        public string GetApplicationName()
        {
            return "ODMS";
        }

        public SOLLATRAProcessType GetConfirmExitTarget()
        {
            // The process-type values are combined as bit flags, so the result holds the
            // confirm-exit targets of all three entries at once.
            return (appDM.GetConfirmExitTarget() |
                    appTM.GetConfirmExitTarget() |
                    appEXP.GetConfirmExitTarget());
        }

        public SOLLATRAProcessType GetAutoExitTarget()
        {
            return SOLLATRAProcessType.ODMS_Processes;
        }
        #endregion
    }
}
