namespace Minoza.SOLLATRA.PatchInstaller.Command
{
    enum PatchCommand : int
    {
        /// <summary>
        /// Unknown is zero, the default for an unrecognised command name.
        /// </summary>
        Unknown,
        Replace,
        Add,
        AddIfFileExists,
        Remove,
        /// <summary>
        /// only be used in updating TMxx.exe?
        /// Checking valid app name in TMxx.exe is important!!
        /// </summary>
        Restore,
        Execute,
        Overwrite,
        Rollback,
        ReplaceCOM,
        CreateRegistry,
        ToEnableOAT
    }
}
