/*
 * Describes the installed Device Customization Program as a single shared instance. Its base-class
 * data comes from two HKLM values under one Install key, Path and Version, plus the tag "DCP". Its
 * confirm-exit target is the program itself, while auto-exit covers the wider DCP_Processes set.
 */
using System;
using System.IO;
using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Utility;

namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    class AppDCP : SOLLATRAAppBase
    {
        internal static AppDCP GetInstance()
        {
            return _singleInstance;
        }

        /// <summary>
        /// Built during type initialisation, before GetInstance first returns it.
        /// </summary>
        private static AppDCP _singleInstance = new AppDCP();
        private AppDCP()
            : base("Device Customization Program",
                  new RegistryInfo(RegType.HKEY_LOCAL_MACHINE,
                      @"SOFTWARE\MINOZA\DeviceCustomizationProgram\Install", "Path"),
                  new RegistryInfo(RegType.HKEY_LOCAL_MACHINE,
                      @"SOFTWARE\MINOZA\DeviceCustomizationProgram\Install", "Version"),
                  "DCP")
        {
        }
        #region IDSSApp実装

        public override SOLLATRAProcessType GetConfirmExitTarget()
        {
            return SOLLATRAProcessType.DeviceCustomizationProgram;
        }
        public override SOLLATRAProcessType GetAutoExitTarget()
        {
            return SOLLATRAProcessType.DCP_Processes;
        }
        #endregion
    }
}
