/*
 * Turns one replace element of the patch XML into a command that swaps a target file for the patch
 * copy on install and puts the saved original back on uninstall. Build reads the source, target
 * and backup locations from the node, then picks one of two private builders by mode. Each builder
 * sets a precondition and appends tasks in run order. Uninstall can only work on a backup left by
 * an earlier install, since both modes use the same backup location.
 */
namespace Minoza.SOLLATRA.PatchInstaller.Command
{
    using System.Xml;
    using Minoza.SOLLATRA.PatchInstaller.Command.Conditions;
    using Minoza.SOLLATRA.PatchInstaller.Command.Task;
    using Minoza.SOLLATRA.PatchInstaller.Common;
    using Minoza.SOLLATRA.PatchInstaller.Data;

    /// <summary>
    /// オリジナル(Patch)ファイルからターゲットファイルを置き換えるコマンド
    /// </summary>
    class CommandReplace : CommandBase
    {
        /// <summary>
        /// Private so that instances come only from the builders below.
        /// </summary>
        private CommandReplace() { }
        #region build
        internal static ICommand Build(ExecMode mode, XmlNode node)
        {
            ParamFilesInfo info = ParseFileInfo(node);
            if (mode == ExecMode.Install)
            {
                return BuildInstaller(info);
            }
            else if (mode == ExecMode.Uninstall)
            {
                return BuildUnInstaller(info);
            }
            else
            {
                // Any other mode, including Unknown and Equal, yields no command, so callers must
                // allow for null.
                return null;
            }
        }
        #endregion
        #region build installer command
        private static ICommand BuildInstaller(ParamFilesInfo patchFileInfo)
        {
            CommandReplace replaceCommand = new CommandReplace();
            replaceCommand._precondition = new ConditionFileExists(patchFileInfo.Target);
            replaceCommand._command.Add(new TaskCreateDirectory(patchFileInfo.Backup)); //create directory first to kick an exception if target not found
            ICondition condition = new ConditionFileNotExists(patchFileInfo.Backup); //if backup exists , skip backup
            // Skipping the copy when a backup already exists means a repeat install keeps the
            // first backup, so uninstall restores the pre-patch file rather than an already
            // patched one.
            replaceCommand._command.Add(new TaskCopyFile(patchFileInfo.Target, patchFileInfo.Backup, condition));
            replaceCommand._command.Add(new TaskCopyFile(patchFileInfo.Source, patchFileInfo.Target));
            return replaceCommand;
        }
        #endregion

        #region build Uninstaller command
        private static ICommand BuildUnInstaller(ParamFilesInfo patchFileInfo)
        {
            CommandReplace replaceCommand = new CommandReplace();
            replaceCommand._precondition = new ConditionFileExists(patchFileInfo.Backup);
            replaceCommand._command.Add(new TaskCopyFile(patchFileInfo.Backup, patchFileInfo.Target));
            // The backup file is removed before its folder so that the emptiness test on the next
            // task can pass.
            replaceCommand._command.Add(new TaskDeleteFile(patchFileInfo.Backup));
            ICondition condition = new ConditionIsEmptyDirectory(patchFileInfo.Backup.Path);
            replaceCommand._command.Add(new TaskDeleteDirectory(patchFileInfo.Backup, condition));
            return replaceCommand;
        }
        #endregion
    }
}
