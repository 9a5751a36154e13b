/*
 * Task that creates the directory at the target's Path if it is missing, and on rollback deletes
 * it again only when this task created it. Commit does nothing, and any exception becomes a false
 * result.
 */
using System;
using System.IO;

using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Data;


namespace Minoza.SOLLATRA.PatchInstaller.Command.Task
{
    class TaskCreateDirectory : ICommand
    {
        private PatchFileInfo _target;
        /// <summary>
        /// Set only when Execute actually created the directory, so rollback never removes one that
        /// existed before.
        /// </summary>
        private bool done;


        internal TaskCreateDirectory(PatchFileInfo target)
        {
            _target = target;
        }


        public bool Execute()
        {
            try
            {
                if (! Directory.Exists( _target.Path ) )
                {
                    Directory.CreateDirectory( _target.Path );
                    done = true;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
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
                    if (Directory.Exists(_target.Path))
                    {
                        // Deletes recursively, so files put into the directory after it was
                        // created are removed as well.
                        Directory.Delete(_target.Path, true);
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
