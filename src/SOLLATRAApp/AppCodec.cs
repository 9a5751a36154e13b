/*
 * Describes the installed codec through a single shared instance. It passes SOLLATRAAppBase its
 * display name, the registry locations of its install path and version, and a short name.
 */
using Minoza.SOLLATRA.PatchInstaller.Utility;
using System;



namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    class AppCodec : SOLLATRAAppBase, IDSSApp
    {
        private static AppCodec _singleInstance = new AppCodec();


        internal static AppCodec GetInstance()
        {
            return _singleInstance;
        }



        AppCodec()
            : base("SOLLATRA Codec",
                    new RegistryInfo(RegType.HKEY_LOCAL_MACHINE, @"SOFTWARE\MINOZA\SOLLATRACodec\Install", "Path"),
                    new RegistryInfo(RegType.HKEY_LOCAL_MACHINE, @"SOFTWARE\MINOZA\SOLLATRACodec\Install", "Version"),
                    "Codec")
        {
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
            string path = GetInstalledPath();    //インストールパス
            // Only the install path decides; unlike the Express check, the version is not
            // consulted, so any non-empty path counts as installed.
            if (!String.IsNullOrEmpty(path))
            {
                return true;
            }
            return false;
        }


    }
}
