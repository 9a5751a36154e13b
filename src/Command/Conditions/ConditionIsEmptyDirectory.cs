/*
 * Condition that holds when a directory contains no files or subdirectories.
 */
using System.IO;


namespace Minoza.SOLLATRA.PatchInstaller.Command.Conditions
{
    class ConditionIsEmptyDirectory : ICondition
    {
        private string _path;

        internal ConditionIsEmptyDirectory(string path)
        {
            _path = path;
        }

        public bool Check()
        {
            // pathの中のファイルやフォルダ数が0ならばtrue

            string[] entries = Directory.GetFileSystemEntries(_path);
            // A missing directory makes GetFileSystemEntries throw instead of returning an empty
            // array.
            if ((entries == null) || (entries.Length == 0)) { return true;}
            return false;
        }
    }
}
