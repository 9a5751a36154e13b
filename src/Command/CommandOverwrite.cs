/*
 * Builds an overwrite command from an XML node, choosing install or uninstall steps by the
 * execution mode. Install optionally backs up the existing target, then copies the source over it.
 * Uninstall restores the target from the backup, deletes the backup, then removes its folder.
 * Tasks are added to the command list in the order they should run.
 */
using System.Xml;
using Minoza.SOLLATRA.PatchInstaller.Command.Task;
using Minoza.SOLLATRA.PatchInstaller.Command.Conditions;
using Minoza.SOLLATRA.PatchInstaller.Data;
using Minoza.SOLLATRA.PatchInstaller.Common;

namespace Minoza.SOLLATRA.PatchInstaller.Command
{
    /// <summary>
    /// 既存ファイルを上書きするコマンド
    /// ・バックアップあり
    /// ・バックアップなし
    /// </summary>
    internal class CommandOverwrite : CommandBase
    {
        private CommandOverwrite()
        {
        }

        /// <summary>
        /// Returns null for any mode other than Install or Uninstall.
        /// </summary>
        internal static ICommand Build(ExecMode mode, XmlNode node)
        {
            ParamFilesInfo patchFileInfo = CommandBase.ParseFileInfo(node);

            if (mode == ExecMode.Install)
            {
                return BuildInstaller(patchFileInfo);
            }
            else if (mode == ExecMode.Uninstall)
            {
                return BuildUnInstaller(patchFileInfo);
            }

            return null;
        }

        private static ICommand BuildInstaller(ParamFilesInfo patchFileInfo)
        {
            CommandOverwrite command = new CommandOverwrite();

            // A backup is made only if the target already exists; otherwise only the final copy is
            // added.
            if (patchFileInfo.Target.Exists())
            {
                PatchFileInfo backupFileInfo = patchFileInfo.Backup;
                // An empty backup path or the exact, case-sensitive text "NONE" means no backup is
                // wanted.
                if (!( string.IsNullOrEmpty(backupFileInfo.RawPath)) && 
                   (string.Compare(backupFileInfo.RawPath, "NONE") != 0))
                {
                    // The backup directory is created before copying, so the copy has a
                    // destination.
                    command._command.Add(new TaskCreateDirectory(patchFileInfo.Backup));
                    command._command.Add(new TaskCopyFile(patchFileInfo.Target, patchFileInfo.Backup, null));
                }
            }
            command._command.Add(new TaskCopyFile(patchFileInfo.Source, patchFileInfo.Target, null));

            return command;
        }

        private static ICommand BuildUnInstaller(ParamFilesInfo patchFileInfo)
        {
            PatchFileInfo backupFileInfo = patchFileInfo.Backup;
            // With no backup configured there is nothing to restore, so no command is built and
            // null is returned.
            if (!(string.IsNullOrEmpty(backupFileInfo.RawPath)) &&
               (string.Compare(backupFileInfo.RawPath, "NONE") != 0))
            {
                CommandOverwrite command = new CommandOverwrite();

                // Uninstall requires the backup file to exist.
                command._precondition = new ConditionFileExists(patchFileInfo.Backup);

                command._command.Add(new TaskCopyFile(patchFileInfo.Backup, patchFileInfo.Target, null)); // バックアップのコピー
                command._command.Add(new TaskDeleteFile(patchFileInfo.Backup, null)); // バックアップの削除

                // The file is deleted first, so the folder is removed only if nothing else remains
                // in it.
                ICondition condition = new ConditionIsEmptyDirectory(patchFileInfo.Backup.Path);
                command._command.Add(new TaskDeleteDirectory(patchFileInfo.Backup, condition)); // バックアップフォルダを削除する場合に

                return command;
            }

            return null;
        }
    }
}
