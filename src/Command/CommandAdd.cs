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


        /// <summary>
        /// No precondition: the copy always runs, and a missing source shows up as a failure of the
        /// copy task.
        /// </summary>
        private static ICommand BuildInstaller(ParamFilesInfo patchFileInfo)
        {
            CommandAdd kai = new CommandAdd();

            // SourceをTargetにコピーする
            kai._command.Add(new TaskCopyFile(patchFileInfo.Source, patchFileInfo.Target, null));


            return kai;
        }

        /// <summary>
        /// Uninstall deletes the added file; when it is already gone the command is skipped and
        /// still succeeds.
        /// </summary>
        private static ICommand BuildUnInstaller(ParamFilesInfo patchFileInfo)
        {
            CommandAdd kai = new CommandAdd();
            kai._precondition = new ConditionFileExists(patchFileInfo.Target);
            // Targetが存在してるならば消す。
            kai._command.Add(new TaskDeleteFile(patchFileInfo.Target, null));

            return kai;
        }
    }
}
