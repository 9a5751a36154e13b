/*
 * Builds the registry command for one Patch node. The node itself describes the registry value,
 * and its Backup child names the backup file. Install mode gives a command that creates the backup
 * folder and then sets the value. Uninstall mode gives a command that restores the value from that
 * backup, and it runs only when the backup file exists. Any other mode gives null.
 */
using System.Xml;
using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Data;
using Minoza.SOLLATRA.PatchInstaller.Command.Task;
using Minoza.SOLLATRA.PatchInstaller.Command.Conditions;


namespace Minoza.SOLLATRA.PatchInstaller.Command
{
    /// <summary>
    /// レジストリ値を設定するコマンド(元の値はBackupファイルに保存する)
    /// </summary>
    class CommandCreateRegistry : CommandBase
    {
        /// <summary>
        /// Private, so instances only come from BuildInstaller and BuildUnInstaller.
        /// </summary>
        private CommandCreateRegistry()
        {
        }

        internal static ICommand Build(ExecMode mode, XmlNode node)
        {
            PatchRegistryInfo registryInfo = new PatchRegistryInfo(node);
            // SelectSingleNode gives null when the node has no Backup child, and that null is
            // passed on as it is.
            PatchFileInfo backup = new PatchFileInfo(node.SelectSingleNode("Backup"));

            if (mode == ExecMode.Install)
            {
                return BuildInstaller(registryInfo, backup);
            }
            else if (mode == ExecMode.Uninstall)
            {
                return BuildUnInstaller(registryInfo, backup);
            }

            return null;
        }

        private static ICommand BuildInstaller(PatchRegistryInfo registryInfo, PatchFileInfo backup)
        {
            CommandCreateRegistry command = new CommandCreateRegistry();

            // バックアップフォルダを作ってから値を設定する(元の値はBackupに書かれる)
            command._command.Add(new TaskCreateDirectory(backup));
            // Both tasks share one PatchFileInfo, so they work on the same backup location.
            command._command.Add(new TaskRegistrySetValue(registryInfo, backup));

            return command;
        }

        /// <summary>
        /// Without a backup file the value was new, and it is left as it is.
        /// </summary>
        private static ICommand BuildUnInstaller(PatchRegistryInfo registryInfo, PatchFileInfo backup)
        {
            CommandCreateRegistry command = new CommandCreateRegistry();
            command._precondition = new ConditionFileExists(backup);

            // The restore reads from the same backup that the precondition checked.
            command._command.Add(new TaskRegistryRestoreValue(registryInfo, backup));

            return command;
        }
    }
}
