/*
 * Combines the ODMS R7 Dictation and Transcription Module entries into one app. Path and version
 * come from the Dictation Module, falling back to the Transcription Module, then to an empty path
 * and 0.0.0.0. The app counts as installed when either module is.
 */
using System;
using Minoza.SOLLATRA.PatchInstaller.Common;

namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    class AppODMSR7 : IDSSApp
    {
        internal static AppODMSR7 GetInstance()
        {
            return _singleInstance;
        }

        private static AppODMSR7 _singleInstance = new AppODMSR7();
        private AppODMSR7()
        {
        }
        #region IDSSApp実装

        private IDSSApp appR7DM = AppBuilder.GetAppInfo(SOLLATRAAppType.ODMSR7_DM);
        private IDSSApp appR7TM = AppBuilder.GetAppInfo(SOLLATRAAppType.ODMSR7_TM);
        /// <summary>
        /// Contributes only to the confirm-exit flags, not to installation state, path or version.
        /// </summary>
        private IDSSApp appEXP2 = AppBuilder.GetAppInfo(SOLLATRAAppType.EXP2);

        public string GetInstalledPath()
        {
            if (appR7DM.IsInstalled()) return appR7DM.GetInstalledPath();
            if (appR7TM.IsInstalled()) return appR7TM.GetInstalledPath();
            return String.Empty;
        }
        public virtual string GetBackupFolderName()
        {
            return "ODMSR7";
        }
        public string ExpandPathDefinition(string pathDef)
        {
            // Every path definition expands to the installed path, whatever pathDef contains.
            return GetInstalledPath();
        }

        public Version GetVersion()
        {
            if (appR7DM.IsInstalled()) return appR7DM.GetVersion();
            if (appR7TM.IsInstalled()) return appR7TM.GetVersion();
            return new Version(0, 0, 0, 0);
        }

        public bool IsInstalled()
        {
            return (appR7DM.IsInstalled() || appR7TM.IsInstalled());
        }

        public string GetApplicationName()
        {
            return "ODMSR7";
        }

        public SOLLATRAProcessType GetConfirmExitTarget()
        {
            // The three entries' confirm-exit flags are OR-ed into one value.
            return (appR7DM.GetConfirmExitTarget() |
                    appR7TM.GetConfirmExitTarget() |
                    appEXP2.GetConfirmExitTarget() );
        }

        public SOLLATRAProcessType GetAutoExitTarget()
        {
            // A fixed set of nine process-type flags OR-ed together, independent of which modules
            // are installed; adding a process to the auto-exit set means adding its flag here.
            return (SOLLATRAProcessType.Notification |
                    SOLLATRAProcessType.UpdateManager |
                    SOLLATRAProcessType.R7_DictationModule |
                    SOLLATRAProcessType.R7_TranscriptionModule |
                    SOLLATRAProcessType.ODMS_Express2 |
                    SOLLATRAProcessType.DeviceDetector5 |
                    SOLLATRAProcessType.OAC_Client |
                    SOLLATRAProcessType.WD |
                    SOLLATRAProcessType.RCT);
        }

        #endregion
    }
}
