/*
 * Writes one DWORD or string registry value as an undoable step. Execute reads the current value,
 * writes the configured one, then saves the old value as a single UTF-8 line in an optional backup
 * file. Rollback reads that line back, parses it by value kind, restores it and deletes the backup
 * file. Reads use sentinel defaults to tell a missing value from a present one, and a missing
 * value leaves no backup, so Rollback then has nothing to restore. _done links Execute to
 * Rollback.
 */
using System;
using System.IO;
using System.Text;
using Microsoft.Win32;
using Minoza.SOLLATRA.PatchInstaller.Data;
using Minoza.SOLLATRA.PatchInstaller.Command.Conditions;
using Minoza.SOLLATRA.PatchInstaller.Utility;

namespace Minoza.SOLLATRA.PatchInstaller.Command.Task
{
    class TaskRegistrySetValue : ICommand
    {
        PatchRegistryInfo _registry;
        ICondition _condition;
        
        /// <summary>
        /// Optional; when null no old value is saved and Rollback does nothing.
        /// </summary>
        PatchFileInfo _backup;
        bool _done;
        internal TaskRegistrySetValue(PatchRegistryInfo regInfo, PatchFileInfo backup = null, ICondition condition = null)
        {
            _registry = regInfo;
            _condition = condition;
            _backup = backup;
        }

        public bool Execute()
        {
            bool ret = true;
            if (CheckCondition())
            {
                try
                {
                    // Remains null when the value did not exist or the kind is unsupported, and
                    // then no backup file is written.
                    string backupValue = null;
                    if (_registry.ValueKind == RegValueKind.DWORD)
                    {
                        // Int32.MaxValue is the "not found" sentinel, so a value that really holds
                        // 0x7FFFFFFF is treated as missing too. Example: a stored 0xFFFFFFFF reads
                        // as -1 and is saved as 4294967295.
                        int dwordInt = RegistryAccessor<int>.GetRegistryValue(_registry.Key, _registry.SubKey, _registry.ValueName, Int32.MaxValue);
                        if (dwordInt != Int32.MaxValue)
                        {
                            // Read signed but saved unsigned, as Rollback parses it.
                            backupValue = ((uint)dwordInt).ToString();
                        }
                        uint val = 0;
                        // A configured value that is not a valid uint fails the task.
                        if (UInt32.TryParse(_registry.Value, out val))
                        {
                            ret = RegistryAccessor<uint>.SetRegistryValue(_registry.Key, _registry.SubKey, _registry.ValueName, val, RegistryValueKind.DWord);
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                    else if (_registry.ValueKind == RegValueKind.STRING)
                    {
                        // The string sentinel works the same way: only a value different from the
                        // marker text is kept as the backup.
                        string str = RegistryAccessor<string>.GetRegistryValue(_registry.Key, _registry.SubKey, _registry.ValueName, "PatchBackupRegError");
                        if (str != "PatchBackupRegError")
                        {
                            backupValue = str;
                        }
                        ret = RegistryAccessor<string>.SetRegistryValue(_registry.Key, _registry.SubKey, _registry.ValueName, _registry.Value, RegistryValueKind.String);
                    }
                    else
                    {
                        ret = false;
                    }
                    // backup file output
                    if (backupValue != null && _backup != null)
                    {
                        try
                        {
                            // Overwrites any earlier backup; WriteLine adds a line break that
                            // ReadLine in Rollback strips again.
                            StreamWriter swriter = new StreamWriter(_backup.FullPath, false, Encoding.UTF8);
                            swriter.WriteLine(backupValue);
                            swriter.Close();
                        }
                        catch (Exception e)
                        {
                            LogHelper.outErrorLog(e, "TaskRegistrySetValue file I/O caught an exception!");
                        }
                    }
                    // Set only after a successful write, so Rollback never touches a value this
                    // task failed to write.
                    if (ret)
                    {
                        _done = true;
                    }
                }
                catch (Exception e)
                {
                    LogHelper.outErrorLog(e, "TaskRegistrySetValue caught an exception!");
                    ret = false;
                }
            }
            return ret;
        }

        private bool CheckCondition()
        {
            return (_condition == null || _condition.Check());
        }

        public bool Commit()
        {
            return true;
        }

        public bool Rollback()
        {
            bool ret = true;
            if (_done)
            {
                try
                {
                    if (_backup != null && _backup.Exists())
                    {
                        // Only the first line is read, so a string value containing line breaks
                        // comes back as its first line alone.
                        StreamReader sreader = new StreamReader(_backup.FullPath, Encoding.UTF8);
                        string line = sreader.ReadLine();
                        sreader.Close();

                        if (_registry.ValueKind == RegValueKind.DWORD)
                        {
                            uint val = 0;
                            // A backup line that does not parse leaves ret true and the value
                            // unchanged, but the backup is still deleted below.
                            if (UInt32.TryParse(line, out val))
                            {
                                ret = RegistryAccessor<uint>.SetRegistryValue(_registry.Key, _registry.SubKey, _registry.ValueName, val, RegistryValueKind.DWord);
                            }
                        }
                        else if (_registry.ValueKind == RegValueKind.STRING)
                        {
                            if (line != null)
                            {
                                ret = RegistryAccessor<string>.SetRegistryValue(_registry.Key, _registry.SubKey, _registry.ValueName, line, RegistryValueKind.String);
                            }
                        }
                        else
                        {
                            ret = false;
                        }
                        // Reached after any handled kind, whether or not the restore succeeded; an
                        // exception before it leaves the file in place.
                        File.Delete(_backup.FullPath);
                    }
                }
                catch (Exception e)
                {
                    LogHelper.outErrorLog(e, "TaskRegistrySetValue rollback caught an exception!");
                    ret = false;
                }
            }
            return ret;
        }
    }
}
