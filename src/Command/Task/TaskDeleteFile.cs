/*
 * Deletes one file in a way that can be undone. Execute copies the file to a temporary location
 * and then deletes it. Commit discards that temporary copy, and Rollback copies it back over the
 * target. A false condition or a missing target makes Execute do nothing and still report success.
 * Rollback restores the file only when the delete itself completed.
 */
namespace Minoza.SOLLATRA.PatchInstaller.Command.Task
{
    using System;
    using System.IO;
    using Minoza.SOLLATRA.PatchInstaller.Command.Conditions;
    using Minoza.SOLLATRA.PatchInstaller.Data;

    /// <summary>
    /// Delete File
    /// </summary>
    class TaskDeleteFile : ICommand
    {
        private PatchFileInfo _target;
        private ICondition _condition;

        /// <summary>
        /// Temporary copy made just before the delete; it is set even if the delete then fails.
        /// </summary>
        private PatchFileInfo _targetBackup; //one file
        /// <summary>
        /// True only once the delete has succeeded; Rollback acts only when it is set.
        /// </summary>
        private bool _done = false;

        #region constructor
        internal TaskDeleteFile(PatchFileInfo target, ICondition condition=null)
        {
            this._target = target;
            this._condition = condition;
        }
        #endregion

        #region ICommand Members

        public bool Execute()
        {
            bool result = true;
            if (this.CheckCondition())
            {
                try
                {
                    if (this._target.Exists())
                    {
                        this._targetBackup = PatchFileInfo.GetTempFile();
                        File.Copy(this._target.FullPath, this._targetBackup.FullPath, true);
                        File.Delete(this._target.FullPath);
                        this._done = true;
                    }
                }
                catch (Exception)
                {
                    // Any failure in the copy or the delete is reported as false instead of being
                    // thrown.
                    result = false;
                }
            }
            return result;
        }

        private bool CheckCondition()
        {
            // A missing condition counts as met.
            return (this._condition == null) || this._condition.Check();
        }

        public bool Commit()
        {
            if (this._targetBackup != null)
            {
                try
                {
                    File.Delete(this._targetBackup.FullPath);
                }
                catch (Exception)
                {
                }
            }
            // A failure to remove the temporary copy is ignored; Commit always reports success.
            return true;
        }

        public bool Rollback()
        {
            bool result = true;
            if (this._done)
            {
                try
                {
                    if (this._targetBackup != null)
                    {
                        File.Copy(this._targetBackup.FullPath, this._target.FullPath, true);
                    }
                }
                catch (Exception)
                {
                    result = false;
                }
            }
            return result;
        }
        #endregion
    }
}
