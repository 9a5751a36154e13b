/*
 * Task that unregisters a COM file by running regsvr32 with /u and /s on the target's full path
 * and waiting for it to finish. A false condition or a missing target file leaves Execute
 * returning true without running anything. Otherwise success requires exit code 0. Rollback
 * re-registers through TaskRegisterCOM, and Commit does nothing.
 */
using System;
using System.Diagnostics;

using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Data;
using Minoza.SOLLATRA.PatchInstaller.Command.Conditions;


namespace Minoza.SOLLATRA.PatchInstaller.Command.Task
{
    class TaskUnregisterCOM : ICommand
    {
        PatchFileInfo _target;
        ICondition _condition;
        private bool _done;


        static readonly string regSvr32AppPath = "regsvr32.exe";


        internal TaskUnregisterCOM(PatchFileInfo target, ICondition condition = null)
        {
            _target = target;
            _condition = condition;
        }

        public bool Execute()
        {
            bool ret = true;

            if (CheckCondition())
            {
                Process p = null;
                try
                {
                    if (_target.Exists())
                    {
                        // The path is quoted so that spaces in it stay inside one argument. /u
                        // tells regsvr32 to unregister, and /s suppresses its message boxes.
                        string arg = string.Format("/u /s \"{0}\"", _target.FullPath);
                        p = new Process();
                        p.StartInfo.FileName = regSvr32AppPath;
                        p.StartInfo.Arguments = arg;
                        p.Start();
                        p.WaitForExit();

                        // Stays -1 when the process has not exited, so only an observed exit code
                        // 0 counts as success; any other code, such as 5, returns false.
                        int exitCode = -1;
                        if (p.HasExited)
                        {
                            exitCode = p.ExitCode;
                        }
                        if (exitCode == 0) { ret = true; _done = true; }
                        else { ret = false; } ;
                    }
                }
                catch (Exception)
                {
                    ret = false;
                }
                finally
                {
                    if (p != null)
                    {
                        p.Close();
                        // Close and Dispose run on every path once the Process object exists,
                        // including a failure in Start.
                        p.Dispose();
                    }
                }
            }

            return ret;
        }

        private bool CheckCondition()
        {
            return (_condition == null) || (_condition.Check());
        }


        public bool Commit()
        {
            // 独自処理単体では、元に戻す処理は無いため、コミットは何もせず
            return true;
        }

        public bool Rollback()
        {
            bool ret = true;

            // Executeで実行していたら、もとに戻す
            if (_done)
            {
                try
                {
                    TaskRegisterCOM task = new TaskRegisterCOM(_target, _condition);
                    return task.Execute();
                }
                catch (Exception)
                {
                    ret = false;
                }
            }
            return ret;
        }
    }
}
