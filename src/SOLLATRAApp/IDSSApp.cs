/*
 * Common view of one installed application, which the installer queries for presence, location,
 * version and backup naming, and for which processes must be confirmed or closed automatically.
 */
namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    using System;
    using Minoza.SOLLATRA.PatchInstaller.Common;

    /// <summary>
    /// SOLLATRA Player, SOLLATRA 省エネレコーダ,etc
    /// </summary>
    interface IDSSApp
    {
        string GetApplicationName();
        bool IsInstalled();
        string GetInstalledPath();
        Version GetVersion();
        string GetBackupFolderName();
        string ExpandPathDefinition(string pathDef);
        SOLLATRAProcessType GetConfirmExitTarget();
        SOLLATRAProcessType GetAutoExitTarget();
    }
}
