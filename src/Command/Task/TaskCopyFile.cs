/*
 * Copies a patch file over a target as an undoable step. Execute first saves any existing target
 * to a temporary backup, then copies the source, and each copy is retried up to 20 times with 250
 * ms pauses. Commit discards the backup. Rollback either restores the backup or, when the target
 * did not exist before, deletes the newly copied file. The _done and _targetBackup fields carry
 * what Execute did over to those later calls, so Execute must run first.
 */
using System;
using System.IO;
using System.Threading;
using Minoza.SOLLATRA.PatchInstaller.Command.Conditions;
using Minoza.SOLLATRA.PatchInstaller.Data;

namespace Minoza.SOLLATRA.PatchInstaller.Command.Task
{
    class TaskCopyFile : ICommand
    {
        PatchFileInfo _source;
        PatchFileInfo _target;
        ICondition _condition;
        /// <summary>
        /// Stays null when the target did not exist at Execute time; Rollback reads null as "delete
        /// the target".
        /// </summary>
        PatchFileInfo _targetBackup;
        
        /// <summary>
        /// Set only after the source copy succeeds, so after a failed or skipped Execute, Rollback
        /// does nothing.
        /// </summary>
        bool _done;
        internal TaskCopyFile(PatchFileInfo source, PatchFileInfo target, ICondition condition = null)
        {
            _source = source;
            _target = target;
            _condition = condition;
        }

        public bool Execute()
        {
            // Starts true so a step whose condition is not met reports success without copying
            // anything.
            bool ret = true;
            if (CheckCondition())
            {
                // backup target
                if (_target.Exists())
                {
                    _targetBackup = PatchFileInfo.GetTempFile();
                    // If all backup attempts fail, the target is not overwritten: Rollback would
                    // have no old content to put back.
                    for (int i = 1; i <= 20; i++)
                    {
                        try
                        {
                            File.Copy(_target.FullPath, _targetBackup.FullPath, true);
                            // success
                            ret = true;
                            break;
                        }
                        catch (Exception e)
                        {
                            ret = false;
                        }
                        // wait and retry
                        Thread.Sleep(250);
                    }
                    if (!ret)
                    {
                        return false;
                    }
                }
                // Each failed attempt is followed by a 250 ms sleep, so 20 failures cost about 5
                // seconds before false is returned.
                for (int i = 1; i <= 20; i++)
                {
                    try
                    {
                        File.Copy(_source.FullPath, _target.FullPath, true);
                        // success
                        _done = true;
                        return true;
                    }
                    catch (Exception e)
                    {
                        ret = false;
                    }
                    // wait and retry
                    Thread.Sleep(250);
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
            // delete backup file
            if (_targetBackup != null)
            {
                try
                {
                    // A failure to delete the backup is swallowed; Commit reports success
                    // regardless.
                    File.Delete(_targetBackup.FullPath);
                }
                catch (Exception e)
                {
                }
            }
            return true;
        }

        public bool Rollback()
        {
            bool ret = true;
            if (_done)
            {
                try
                {
                    if (_targetBackup != null)
                    {
                        File.Copy(_targetBackup.FullPath, _target.FullPath, true);
                    }
                    else
                    {
                        File.Delete(_target.FullPath);
                    }
                }
                catch (Exception e)
                {
                    ret = false;
                }
            }
            return ret;
        }
    }
}
