/*
 * Describes the Repository Service through a single shared instance, supplying SOLLATRAAppBase
 * with its display name, the registry locations of its install path and version, and a short name.
 * It overrides only the automatic exit target, leaving the confirm-exit and installation checks to
 * the base class.
 */
using System;


using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Data;
using Minoza.SOLLATRA.PatchInstaller.Utility;


namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    class AppRS : SOLLATRAAppBase, IDSSApp
    {
        private static AppRS _singleInstance = new AppRS();


        internal static AppRS GetInstance()
        {
            return _singleInstance;
        }



        AppRS()
            : base("Repository Service",
                    new RegistryInfo(RegType.HKEY_LOCAL_MACHINE, @"SOFTWARE\MINOZA\ODMSR6\Repository Service\Install", "Path"),
                    new RegistryInfo(RegType.HKEY_LOCAL_MACHINE, @"SOFTWARE\MINOZA\ODMSR6\Repository Service\Install", "Version"),
                    "RS")
        {
        }


        public override SOLLATRAProcessType GetAutoExitTarget()
        {
            return SOLLATRAProcessType.RepositoryService;
        }
    }
}
