/*
 * Builds the command for a restore entry: on install, if the Backup file exists, it is copied over
 * Target and then deleted. Build parses the node once and dispatches by mode, returning null for
 * any mode other than Install or Uninstall.
 */
using System.Xml;
using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Data;
using Minoza.SOLLATRA.PatchInstaller.Command.Conditions;
using Minoza.SOLLATRA.PatchInstaller.Command.Task;


namespace Minoza.SOLLATRA.PatchInstaller.Command
{
    class CommandRestore : CommandBase
    {
        private CommandRestore()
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
            CommandRestore command = new CommandRestore();

            // With no Backup file, CommandBase.Execute skips both tasks and still returns true.
            command._precondition = new ConditionFileExists(patchFileInfo.Backup);
            
            command._command.Add(new TaskCopyFile(patchFileInfo.Backup, patchFileInfo.Target, null));
            command._command.Add(new TaskDeleteFile(patchFileInfo.Backup, null));


            return command;
        }

        private static ICommand BuildUnInstaller(ParamFilesInfo patchFileInfo)
        {
            return null;
        }
    }
}
