/*
 * Describes the License Manager through a single shared instance. It gives SOLLATRAAppBase its
 * display name, the registry locations of its install path and version, and a short name, and it
 * names the processes to confirm or to close automatically.
 */
using System;


using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Data;
using Minoza.SOLLATRA.PatchInstaller.Utility;



namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    class AppLM : SOLLATRAAppBase, IDSSApp
    {
        private static AppLM _singleInstance = new AppLM();


        internal static AppLM GetInstance()
        {
            return _singleInstance;
        }



        AppLM()
            : base("License Manager",
                    new RegistryInfo(RegType.HKEY_LOCAL_MACHINE, @"SOFTWARE\MINOZA\ODMSR6\License Manager\Install", "Path"),
                    new RegistryInfo(RegType.HKEY_LOCAL_MACHINE, @"SOFTWARE\MINOZA\ODMSR6\License Manager\Install", "Version"),
                    "LM")
        {
        }


        /// <summary>
        /// Only the License Manager process needs confirmation, while LM_Processes names what is
        /// closed automatically.
        /// </summary>
        public override SOLLATRAProcessType GetConfirmExitTarget()
        {
            return SOLLATRAProcessType.LicenseManager;
        }

        public override SOLLATRAProcessType GetAutoExitTarget()
        {
            return SOLLATRAProcessType.LM_Processes;
        }
    }
}
