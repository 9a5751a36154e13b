/*
 * Gates a command on a file. Check calls File.Exists on the full path each time it runs, not once
 * when the command is built.
 */
using Minoza.SOLLATRA.PatchInstaller.Data;


namespace Minoza.SOLLATRA.PatchInstaller.Command.Conditions
{
    class ConditionFileExists : ICondition
    {
        private PatchFileInfo _fileInfo;

        internal ConditionFileExists(PatchFileInfo fileInfo)
        {
            _fileInfo = fileInfo;
        }

        public bool Check()
        {
            return _fileInfo.Exists();
        }
    }
}
