/*
 * Task that deletes the directory at the target's Path, with all its contents, when an optional
 * condition allows it. A null condition counts as satisfied. A false condition or a missing
 * directory leaves Execute returning true, and an exception from the delete gives false. Commit
 * does nothing.
 */
using System;
using System.IO;

using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Data;
using Minoza.SOLLATRA.PatchInstaller.Command.Conditions;


namespace Minoza.SOLLATRA.PatchInstaller.Command.Task
{
    class TaskDeleteDirectory : ICommand
    {
        private PatchFileInfo _target;
        private ICondition _condition;

        /// <summary>
        /// True only after Execute removed an existing directory; rollback acts on nothing else.
        /// </summary>
        private bool done;


        internal TaskDeleteDirectory(PatchFileInfo target, ICondition condition = null)
        {
            _target = target;
            _condition = condition;
        }


        public bool Execute()
        {
            bool ret = true;

            // CheckCondition runs outside the try block, so an exception from the condition
            // reaches the caller.
            if( CheckCondition() )
            {
                try
                {
                    if ( Directory.Exists( _target.Path ) )
                    {
                        Directory.Delete( _target.Path, true );
                        done = true;
                    }
                }
                catch (Exception)
                {
                    ret = false;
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
            // 本番処理したならば、もとに戻す処理を実装
            if (done)
            {
                try
                {
                    if ( !Directory.Exists( _target.Path ) )
                    {
                        // Rollback recreates only the empty directory; files deleted with it are
                        // not restored.
                        Directory.CreateDirectory( _target.Path );
                        done = false;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
