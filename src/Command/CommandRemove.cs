/*
 * Builds the command for a remove entry: install takes an existing Target file out after saving it
 * to Backup, and uninstall puts the saved file back. Install requires Target to exist, and
 * uninstall requires the Backup file to exist. When that requirement fails, CommandBase.Execute
 * skips every task and reports success. Build parses the node once and picks the builder by mode,
 * returning null for any other mode.
 */
using System.Xml;
using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Data;
using Minoza.SOLLATRA.PatchInstaller.Command.Task;
using Minoza.SOLLATRA.PatchInstaller.Command.Conditions;


namespace Minoza.SOLLATRA.PatchInstaller.Command
{
    class CommandRemove : CommandBase
    {
        private CommandRemove()
        {
        }


        internal static ICommand Build(ExecMode mode, XmlNode node)
        {
            ParamFilesInfo filesInfo = ParseFileInfo(node);

            if (mode == ExecMode.Install)
            {
                return BuildInstaller(filesInfo);
            }
            else if (mode == ExecMode.Uninstall)
            {
                return BuildUnInstaller(filesInfo);
            }

            return null;
        }


        private static ICommand BuildInstaller(ParamFilesInfo patchFileInfo)
        {
            CommandRemove command = new CommandRemove();

            #region Build
            // 処理をめんどくさくしないために、単純にフォルダを作ってからだーーー

            // 対となるファイルが無いと実行できない＝全体処置なし
            // Condition
            command._precondition = new ConditionFileExists(patchFileInfo.Target);        // Target必須

            // バックアップフォルダを作る
            command._command.Add(new TaskCreateDirectory(patchFileInfo.Backup));

            // Targetがバックアップフォルダに存在しなかったならば、バックアップの作成
            // Condition
            ICondition condCopy2Bak = new ConditionFileNotExists(patchFileInfo.Backup);  // まだバックアップが存在しないとき               // バックアップフォルダに同じファイルが存在しないならば実行
            // The copy runs only when no Backup file exists yet, so a backup from an earlier run
            // is kept rather than overwritten by the current Target.
            command._command.Add(new TaskCopyFile(patchFileInfo.Target, patchFileInfo.Backup, condCopy2Bak));

            // Targetを削除
            command._command.Add(new TaskDeleteFile(patchFileInfo.Target, null));
            #endregion


            return command;
        }

        private static ICommand BuildUnInstaller(ParamFilesInfo patchFileInfo)
        {
            CommandRemove command = new CommandRemove();

            #region build
            // Backupフォルダにファイルが存在したならば、「戻し」＝Targetに「Backupにバックアップされているファイルを上書き保存」
            command._precondition = new ConditionFileExists(patchFileInfo.Backup);     // Backup必須

            // Backup→Targetにコピーする
            command._command.Add(new TaskCopyFile(patchFileInfo.Backup, patchFileInfo.Target, null));

            // Backupフォルダのファイルを削除
            command._command.Add(new TaskDeleteFile(patchFileInfo.Backup, null));


            // Backupフォルダが空ならば、フォルダ削除
            ICondition cond = new ConditionIsEmptyDirectory(patchFileInfo.Backup.Path);
            // The condition is checked after the backup file is deleted, so the folder is removed
            // only when nothing else, such as backups of other files, remains in it.
            command._command.Add(new TaskDeleteDirectory(patchFileInfo.Backup, cond));
            #endregion

            return command;
        }
    }
}
