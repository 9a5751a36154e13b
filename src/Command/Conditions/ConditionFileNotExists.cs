/*
 * Condition that holds when no file exists at the given file info's full path, the inverse of a
 * file-exists check.
 */
using System.IO;
using Minoza.SOLLATRA.PatchInstaller.Data;


namespace Minoza.SOLLATRA.PatchInstaller.Command.Conditions
{
    class ConditionFileNotExists : ICondition
    {
        private PatchFileInfo _fileInfo;

        internal ConditionFileNotExists(PatchFileInfo fileInfo)
        {
            _fileInfo = fileInfo;
        }

        public bool Check()
        {
            return ! File.Exists(_fileInfo.FullPath);
        }
    }
}
