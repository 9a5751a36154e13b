/*
 * Builds the step that installs or removes the patch information file PatchInfo.xml. Install
 * creates the directory of the installed location and copies the file there from the execution
 * root. Uninstall deletes that file and then the whole directory. Build runs on an instance but
 * returns a fresh command, using the file infos from this instance's field initializers; other
 * modes yield null.
 */
using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Data;
using Minoza.SOLLATRA.PatchInstaller.Command.Task;
using Minoza.SOLLATRA.PatchInstaller.Command.Conditions;



namespace Minoza.SOLLATRA.PatchInstaller.Command
{
    class CommandHandlePatchXML : CommandBase
    {
        private static readonly string PatchInfoXMLFileName = "PatchInfo.xml";

        private PatchFileInfo _target = new PatchFileInfo("[PATCH_INSTALLED_XML_ROOT]", PatchInfoXMLFileName);
        private PatchFileInfo _source = new PatchFileInfo("[PATCH_EXEC_ROOT]", PatchInfoXMLFileName);

        public CommandHandlePatchXML()
        {
        }

        internal ICommand Build(ExecMode mode)
        {
            if (mode == ExecMode.Install)
            {
                return BuildInstaller();
            }
            else if (mode == ExecMode.Uninstall)
            {
                return BuildUnInstaller();
            }

            return null;
        }

        private ICommand BuildInstaller()
        {
            CommandHandlePatchXML command = new CommandHandlePatchXML();

            // 動的にディレクトリ作っているのは、Repository Serviceによってインストールされている場合があるので。
            command._command.Add(new TaskCreateDirectory(_target));
            command._command.Add(new TaskCopyFile(_source, _target, new ConditionAlwaysTrue() ) );

            return command;
        }

        private ICommand BuildUnInstaller()
        {
            CommandHandlePatchXML command = new CommandHandlePatchXML();

            // Directoryに残ったら、削除。
            command._command.Add(new TaskDeleteFile(_target, null));
            // TaskDeleteDirectory deletes recursively, so anything else left in that directory is
            // removed too.
            command._command.Add(new TaskDeleteDirectory(_target, null));

            return command;
        }

    }
}
