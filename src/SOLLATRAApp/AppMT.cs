/*
 * Presents the ManagerTool as an app whose installation state, path and version all come from the
 * System Configuration Program entry returned by AppBuilder. When that program is not installed,
 * the path is empty and the version is 0.0.0.0.
 */
using System;
using Minoza.SOLLATRA.PatchInstaller.Common;

namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    class AppMT : IDSSApp
    {
        internal static AppMT GetInstance()
        {
            return _singleInstance;
        }

        private static AppMT _singleInstance = new AppMT();
        private AppMT()
        {
        }
        #region IDSSApp実装

        /// <summary>
        /// Field initialisers run when the single instance is built, so AppBuilder is queried
        /// during this type's static initialisation.
        /// </summary>
        private IDSSApp appSCP = AppBuilder.GetAppInfo(SOLLATRAAppType.SCP);
        private IDSSApp appDCP = AppBuilder.GetAppInfo(SOLLATRAAppType.DCP);

        public string GetInstalledPath()
        {
            if (appSCP.IsInstalled()) return appSCP.GetInstalledPath();
            return String.Empty;
        }
        public virtual string GetBackupFolderName()
        {
            return "MT";
        }
        public string ExpandPathDefinition(string pathDef)
        {
            // Every path definition expands to the installed path, whatever pathDef contains.
            return GetInstalledPath();
        }

        public Version GetVersion()
        {
            if (appSCP.IsInstalled()) return appSCP.GetVersion();
            return new Version(0, 0, 0, 0);
        }

        public bool IsInstalled()
        {
            return appSCP.IsInstalled();
        }

        public string GetApplicationName()
        {
            return "ManagerTool";
        }

        public SOLLATRAProcessType GetConfirmExitTarget()
        {
            return appSCP.GetConfirmExitTarget();
        }

        public SOLLATRAProcessType GetAutoExitTarget()
        {
            return SOLLATRAProcessType.SystemConfigurationProgram;
        }

        #endregion
    }
}
