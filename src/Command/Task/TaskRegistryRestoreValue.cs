/*
 * Restores a single registry value from the first line of a UTF-8 backup file, as one step in a
 * command sequence: Execute writes the value, then the caller invokes either Commit or Rollback.
 * Before overwriting, Execute saves the current value to a temporary file. After a successful
 * write it moves the backup file aside to a second temporary file, and both temporary paths are
 * kept in fields for the later calls. Commit discards both temporaries, while Rollback writes the
 * saved value back and copies the backup file to its original path. Only DWORD and STRING value
 * kinds are handled, and any other kind makes Execute fail.
 */
using System;
using System.IO;
using System.Text;
using Microsoft.Win32;
using Minoza.SOLLATRA.PatchInstaller.Utility;

namespace Minoza.SOLLATRA.PatchInstaller.Command.Task
{
    using Minoza.SOLLATRA.PatchInstaller.Command.Conditions;
    using Minoza.SOLLATRA.PatchInstaller.Data;

    class TaskRegistryRestoreValue : ICommand
    {
        /// <summary>
        /// Location, name and kind of the value to restore; its Value text is not read here,
        /// because the data comes from the backup file.
        /// </summary>
        private PatchRegistryInfo _registry;
        private ICondition _condition;

        /// <summary>
        /// File whose first line holds the value to restore; when null, Execute does nothing and
        /// reports success.
        /// </summary>
        private PatchFileInfo _backup;
        /// <summary>
        /// Temporary file holding the value that was present before Execute overwrote it; null when
        /// no prior value was read.
        /// </summary>
        private PatchFileInfo _tempBackup;
        /// <summary>
        /// Temporary copy of the backup file, taken after a successful write so that Rollback can
        /// recreate the backup.
        /// </summary>
        private PatchFileInfo _targetBackup;

        /// <summary>
        /// Set only after Execute has written the value successfully; Rollback does nothing while
        /// it is false.
        /// </summary>
        private bool _done = false;

        internal TaskRegistryRestoreValue(PatchRegistryInfo regInfo, PatchFileInfo backup, ICondition condition = null)
        {
            _registry = regInfo;
            _condition = condition;
            _backup = backup;
        }

        public bool Execute()
        {
            bool result = true;

            // When the condition is not met, the task is skipped and reports success, and _done
            // stays false so Rollback has nothing to undo.
            if (CheckCondition())
            {
                try
                {
                    if (_backup != null)
                    {
                        StreamReader sr = new StreamReader(_backup.FullPath, Encoding.UTF8);
                        // Only the first line is used. An empty file yields null, which below
                        // leaves the registry untouched while result stays true.
                        string restore = sr.ReadLine();
                        sr.Close();

                        string beforeValue = null;
                        if (_registry.ValueKind == RegValueKind.DWORD)
                        {
                            // Int32.MaxValue is the default returned when nothing is read, so only
                            // a value actually read is captured for rollback.
                            int temp = RegistryAccessor<int>.GetRegistryValue(
                                _registry.Key, 
                                _registry.SubKey, 
                                _registry.ValueName,
                                Int32.MaxValue);
                            // A stored DWORD of 0xFFFFFFFF reads back as int -1 and is saved as
                            // the text 4294967295, which UInt32.TryParse in Rollback accepts;
                            // saving it as -1 would fail that parse.
                            if (temp != Int32.MaxValue)
                            {
                                // saved unsigned, as Rollback parses it
                                beforeValue = ((uint)temp).ToString();
                            }

                            uint tempValue = 0;
                            // A line that is not an unsigned decimal number, such as "-1" or
                            // "abc", writes nothing, and result stays true.
                            if (UInt32.TryParse(restore, out tempValue))
                            {
                                result = RegistryAccessor<uint>.SetRegistryValue(
                                    _registry.Key,
                                    _registry.SubKey,
                                    _registry.ValueName,
                                    tempValue,
                                    RegistryValueKind.DWord);
                            }
                        }
                        else if (_registry.ValueKind == RegValueKind.STRING)
                        {
                            // The literal default doubles as a marker for "not present", so a
                            // missing value produces no rollback file.
                            string temp = RegistryAccessor<string>.GetRegistryValue(
                                _registry.Key,
                                _registry.SubKey,
                                _registry.ValueName,
                                @"PatchBackupRegError");
                            if (temp != @"PatchBackupRegError")
                            {
                                beforeValue = temp;
                            }

                            if (restore != null)
                            {
                                result = RegistryAccessor<string>.SetRegistryValue(
                                    _registry.Key,
                                    _registry.SubKey,
                                    _registry.ValueName,
                                    restore,
                                    RegistryValueKind.String);
                            }
                        }
                        else
                        {
                            // UNKNOWN or any other kind is refused here, and beforeValue stays
                            // null, so no rollback file is created.
                            result = false;
                        }

                        // for rollback
                        if (beforeValue != null)
                        {
                            // The prior value is saved even when the write above failed. Commit
                            // deletes this file, and Rollback deletes it after reapplying the
                            // value. A write error here is only logged and does not change result.
                            _tempBackup = PatchFileInfo.GetTempFile();
                            try
                            {
                                StreamWriter file = new StreamWriter(_tempBackup.FullPath, false, Encoding.UTF8);
                                file.WriteLine(beforeValue);
                                file.Close();
                            }
                            catch (Exception ex)
                            {
                                LogHelper.outErrorLog(ex, @"TaskRegistrySetValue file I/O caught an exception!");
                            }
                        }

                        // The backup file is moved aside rather than deleted so Rollback can put
                        // it back; after a failed write it stays where it is.
                        if (result && _backup.Exists())
                        {
                            // The backup is copied and then deleted rather than moved;
                            // overwrite=true replaces anything already at the freshly obtained
                            // temp path.
                            _targetBackup = PatchFileInfo.GetTempFile();

                            // copy backup(target) file to temporary folder
                            File.Copy(_backup.FullPath, _targetBackup.FullPath, true);
                            // delete target file
                            File.Delete(_backup.FullPath);
                        }

                        if (result)
                        {
                            _done = true;
                        }
                    }
                    //else don't backup, success(true)
                }
                catch (Exception ex)
                {
                    // Any exception, for example an unreadable backup file or a failed copy, turns
                    // the step into a failure without rethrowing.
                    LogHelper.outErrorLog(ex, "TaskRegistryRestoreValue caught an exception!");
                    result = false;
                }
            }

            return result;
        }

        private bool CheckCondition()
        {
            // A null condition means the task always runs.
            return (_condition == null || _condition.Check());
        }

        /// <summary>
        /// Discards both temporary files. Errors are swallowed and Commit always reports success,
        /// so a leftover temp file never stops the sequence.
        /// </summary>
        public bool Commit()
        {
            try
            {
                if (_targetBackup != null)
                {
                    if (_targetBackup.Exists())
                    {
                        // delete backup(target) file in temporary folder
                        File.Delete(_targetBackup.FullPath);
                    }
                }
                if (_tempBackup != null)
                {
                    if (_tempBackup.Exists())
                    {
                        File.Delete(_tempBackup.FullPath);
                    }
                }
            }
            catch (Exception)
            {
                // commit failed!!!
            }

            return true;
        }

        /// <summary>
        /// Undoes a completed Execute: it reapplies the saved prior value, deletes that temp file,
        /// then copies the moved-aside backup file back to its original path. Returns true when
        /// there is nothing to undo.
        /// </summary>
        public bool Rollback()
        {
            bool result = true;

            if (_done)
            {
                try
                {
                    // When no prior value was captured, no registry write happens here, and the
                    // value set by Execute is left in place.
                    if (_tempBackup != null)
                    {
                        if (_tempBackup.Exists())
                        {
                            StreamReader sr = new StreamReader(_tempBackup.FullPath, Encoding.UTF8);
                            string beforeValue = sr.ReadLine();
                            sr.Close();

                            if (_registry.ValueKind == RegValueKind.DWORD)
                            {
                                uint tempValue = 0;
                                // Parses the unsigned text saved by Execute. An unparsable line
                                // skips the write, but the temp file is still deleted below.
                                if (UInt32.TryParse(beforeValue, out tempValue))
                                {
                                    result = RegistryAccessor<uint>.SetRegistryValue(
                                        _registry.Key,
                                        _registry.SubKey,
                                        _registry.ValueName,
                                        tempValue,
                                        RegistryValueKind.DWord);
                                }
                            }
                            else if (_registry.ValueKind == RegValueKind.STRING)
                            {
                                if (beforeValue != null)
                                {
                                    result = RegistryAccessor<string>.SetRegistryValue(
                                        _registry.Key,
                                        _registry.SubKey,
                                        _registry.ValueName,
                                        beforeValue,
                                        RegistryValueKind.String);
                                }
                            }
                            else
                            {
                                result = false;
                            }

                            // delete rollback file
                            File.Delete(_tempBackup.FullPath);
                        }
                        // else don't restore, success(true)
                    }

                    if (_targetBackup != null)
                    {
                        // restore backup file
                        if (_targetBackup.Exists())
                        {
                            // Recreates the backup file from its temporary copy, overwriting any
                            // file now at that path.
                            File.Copy(_targetBackup.FullPath, _backup.FullPath, true);
                        }
                        // else don't restore, success(true)
                    }
                }
                catch (Exception)
                {
                    // Any I/O or registry exception reports failure, and the restore steps after
                    // the failing call are skipped.
                    result = false;
                }
            }
            // nothing to rollback

            return result;
        }
    }

}
