/*
 * Builds the command for an add entry: install copies the Source file to Target, and uninstall
 * deletes Target when it exists. Build parses the node once through the shared CommandBase parser
 * and hands the file infos to the builder for the mode. Any mode other than Install or Uninstall
 * yields null.
 */
using System.Xml;
using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Data;
using Minoza.SOLLATRA.PatchInstaller.Command.Task;
using Minoza.SOLLATRA.PatchInstaller.Command.Conditions;



namespace Minoza.SOLLATRA.PatchInstaller.Command
{
    class CommandAdd : CommandBase
    {
        private CommandAdd()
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
            CommandAdd command = new CommandAdd();

            // SourceをTargetにコピーする
            command._command.Add(new TaskCopyFile(patchFileInfo.Source, patchFileInfo.Target, null));


            return command;
        }

        private static ICommand BuildUnInstaller(ParamFilesInfo patchFileInfo)
        {
            CommandAdd command = new CommandAdd();
            // If Target is already gone, CommandBase.Execute skips the delete and still reports
            // success, so uninstalling twice does not fail.
            command._precondition = new ConditionFileExists(patchFileInfo.Target);
            // Targetが存在してるならば消す。
            command._command.Add(new TaskDeleteFile(patchFileInfo.Target, null));

            return command;
        }
    }
}
