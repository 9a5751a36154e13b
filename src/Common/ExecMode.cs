namespace Minoza.SOLLATRA.PatchInstaller.Common
{
    /// <summary>
    /// 処理モード　
    /// </summary>
    enum ExecMode : int
    {
        /// <summary>
        /// Unknown and Newer_Is_Installed share zero, so a comparison on zero cannot tell them
        /// apart.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Installed commonP >= Patch
        /// </summary>
        Newer_Is_Installed = 0,
        /// <summary>
        /// Installed commonP <  Patch
        /// </summary>
        Install =1,
        /// <summary>
        /// Installed commonP == Patch
        ///  we don't do anything on Equal
        /// </summary>
        Uninstall = 2,
        /// <summary>
        /// Equal is not handled by the command builders, which return null for it.
        /// </summary>
        Equal = 3

    }
}
