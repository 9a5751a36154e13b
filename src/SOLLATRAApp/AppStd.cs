/*
 * Presents the Standard edition as one application made of its DM and TM installs, and answers
 * each query from whichever part is installed. A single shared instance is created when the type
 * is initialized, and it fetches both parts from AppBuilder. DM is consulted before TM, so when
 * both are installed its path and version win.
 */
namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    using System;
    using Minoza.SOLLATRA.PatchInstaller.Common;

    /// <summary>
    /// Standard Edition.
    /// Install path of DM installer/TM installer is same. Hence DM installer = TMinstaller.
    /// </summary>
    class AppStd : IDSSApp
    {
        internal static AppStd GetInstance()
        {
            return AppStd._singleInstance;
        }

        private IDSSApp appDM = AppBuilder.GetAppInfo(SOLLATRAAppType.STD_DM);
        private IDSSApp appTM = AppBuilder.GetAppInfo(SOLLATRAAppType.STD_TM);

        private static AppStd _singleInstance = new AppStd();

        #region constructor

        private AppStd()
        {
        }

        #endregion

        #region public methods
        public string GetInstalledPath()
        {
            if (this.appDM.IsInstalled())
            {
                return this.appDM.GetInstalledPath();
            }
            if (this.appTM.IsInstalled())
            {
                return this.appTM.GetInstalledPath();
            }
            return string.Empty;
        }

        public virtual string GetBackupFolderName()
        {
            return "SOLLATRAPlayerStandard";
        }

        public string ExpandPathDefinition(string pathDef)
        {
            // pathDef is ignored; every definition expands to the install path, or to empty when
            // neither part is installed.
            return this.GetInstalledPath();
        }

        public Version GetVersion()
        {
            if (this.appDM.IsInstalled())
            {
                return this.appDM.GetVersion();
            }
            if (this.appTM.IsInstalled())
            {
                return this.appTM.GetVersion();
            }
            return new Version(0, 0, 0, 0);
        }

        public bool IsInstalled()
        {
            return this.appDM.IsInstalled() || this.appTM.IsInstalled();
        }

        public string GetApplicationName()
        {
            return "Standard";
        }

        public SOLLATRAProcessType GetConfirmExitTarget()
        {
            // Unions both parts' sets, whichever part is installed.
            return this.appDM.GetConfirmExitTarget() | this.appTM.GetConfirmExitTarget();
        }

        public SOLLATRAProcessType GetAutoExitTarget()
        {
            // A fixed set, 0x32980, that covers both modules even when only one is installed.
            return SOLLATRAProcessType.Std_Processes;
        }
        #endregion
    }
}
