/*
 * Builds the replace command for a file that is also a registered COM server, so every file swap
 * is wrapped in unregistering and registering. Build reads source, target and backup locations
 * from the node and picks the install or uninstall builder by mode. The backup handling is the
 * same as for a plain replace. The COM steps surround each copy so that the old file is
 * unregistered while it is still in place and the new one is registered only after it arrives.
 */
namespace Minoza.SOLLATRA.PatchInstaller.Command
{
    using System.Xml;
    using Minoza.SOLLATRA.PatchInstaller.Command.Conditions;
    using Minoza.SOLLATRA.PatchInstaller.Command.Task;
    using Minoza.SOLLATRA.PatchInstaller.Common;
    using Minoza.SOLLATRA.PatchInstaller.Data;

    /// <summary>
    /// replaceCOM command
    /// </summary>
    class CommandReplaceCOM : CommandBase
    {
        private CommandReplaceCOM() { }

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
                // Other modes, including Unknown and Equal, get null.
                return null;
            }
        }
        #endregion

        #region build installer command
        private static ICommand BuildInstaller(ParamFilesInfo patchFileInfo)
        {
            CommandReplaceCOM replaceCommand = new CommandReplaceCOM();
            replaceCommand._precondition = new ConditionFileExists(patchFileInfo.Target);
            replaceCommand._command.Add(new TaskCreateDirectory(patchFileInfo.Backup)); //create directory first to kick an exception if target not found
            // The old server is unregistered while its file is still at the target, before the
            // copy overwrites it.
            replaceCommand._command.Add(new TaskUnregisterCOM(patchFileInfo.Target));
            ICondition condition = new ConditionFileNotExists(patchFileInfo.Backup); //if backup exists , skip backup
            replaceCommand._command.Add(new TaskCopyFile(patchFileInfo.Target, patchFileInfo.Backup, condition));
            replaceCommand._command.Add(new TaskCopyFile(patchFileInfo.Source, patchFileInfo.Target));
            // Registration runs last, against the newly copied file.
            replaceCommand._command.Add(new TaskRegisterCOM(patchFileInfo.Target));
            return replaceCommand;
        }
        #endregion

        #region build Uninstaller command
        private static ICommand BuildUnInstaller(ParamFilesInfo patchFileInfo)
        {
            CommandReplaceCOM replaceCommand = new CommandReplaceCOM();
            replaceCommand._precondition = new ConditionFileExists(patchFileInfo.Backup);
            // Uninstall mirrors install: unregister the patched file, restore the backup over it,
            // then register the restored file.
            replaceCommand._command.Add(new TaskUnregisterCOM(patchFileInfo.Target));
            replaceCommand._command.Add(new TaskCopyFile(patchFileInfo.Backup, patchFileInfo.Target));
            replaceCommand._command.Add(new TaskRegisterCOM(patchFileInfo.Target));
            // The backup file is deleted before its folder so the folder's emptiness check can
            // succeed.
            replaceCommand._command.Add(new TaskDeleteFile(patchFileInfo.Backup));
            ICondition condition = new ConditionIsEmptyDirectory(patchFileInfo.Backup.Path);
            replaceCommand._command.Add(new TaskDeleteDirectory(patchFileInfo.Backup, condition));
            return replaceCommand;
        }
        #endregion
    }
}
