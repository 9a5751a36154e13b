/*
 * Registers a COM file as an undoable step, guarded by an optional condition, by running regsvr32
 * silently against the target path. Execute succeeds only on exit code 0, which also sets _done.
 * Rollback then runs a TaskUnregisterCOM built from the same target and condition and returns its
 * Execute result. Commit has nothing to finalise.
 */
using System;
using System.Diagnostics;
using Minoza.SOLLATRA.PatchInstaller.Command.Conditions;
using Minoza.SOLLATRA.PatchInstaller.Data;
using Minoza.SOLLATRA.PatchInstaller.Utility;

namespace Minoza.SOLLATRA.PatchInstaller.Command.Task
{
    class TaskRegisterCOM : ICommand
    {
        private static readonly string regSvr32AppPath = "regsvr32.exe";
        PatchFileInfo _target;
        ICondition _condition;
        bool _done;
        internal TaskRegisterCOM(PatchFileInfo target, ICondition condition = null)
        {
            _target = target;
            _condition = condition;
        }

        public bool Execute()
        {
            // Stays true when the condition is not met or the target file is missing, so both
            // cases count as success with nothing registered and _done left false.
            bool ret = true;
            if (CheckCondition())
            {
                Process proc = null;
                try
                {
                    if (_target.Exists())
                    {
                        // The path is quoted so a path with spaces reaches regsvr32 as one
                        // argument; /s suppresses its message boxes.
                        string arg = String.Format("/s \"{0}\"", _target.FullPath);
                        proc = new Process();
                        proc.StartInfo.FileName = regSvr32AppPath;
                        proc.StartInfo.Arguments = arg;
                        proc.Start();
                        proc.WaitForExit();

                        // Defaults to -1 so a process that has not exited counts as a failure.
                        int exitCode = -1;
                        if (proc.HasExited)
                        {
                            exitCode = proc.ExitCode;
                        }
                        if (exitCode == 0)
                        {
                            ret = true;
                            _done = true;
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                }
                catch (Exception e)
                {
                    ret = false;
                }
                finally
                {
                    // Released on every path, including when Start throws.
                    if (proc != null)
                    {
                        proc.Close();
                        proc.Dispose();
                    }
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
                    TaskUnregisterCOM task = new TaskUnregisterCOM(_target, _condition);
                    return task.Execute();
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
