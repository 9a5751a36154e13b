/*
 * Holds the source, target and backup locations for one file command and fills in whatever the
 * caller left out. Only the target is required. The constructor checks that it is complete and
 * throws if it is not. It then derives any missing source or backup parts from it, using bracketed
 * root tokens as default folders.
 */
namespace Minoza.SOLLATRA.PatchInstaller.Data
{
    using System;

    /// <summary>
    /// パスとパスを保持する
    /// </summary>
    class ParamFilesInfo
    {
        #region プロパティ
        private PatchFileInfo _source;
        private PatchFileInfo _target;
        private PatchFileInfo _backup;

        internal PatchFileInfo Source
        {
            get { return this._source; }
        }

        internal PatchFileInfo Target
        {
            get { return this._target; }
        }

        internal PatchFileInfo Backup
        {
            get { return this._backup; }
        }
        #endregion

        #region コンストラクタ
        internal ParamFilesInfo(PatchFileInfo source, PatchFileInfo target, PatchFileInfo backup)
        {
            this._source = source;
            this._target = target;
            this._backup = backup;
            // Runs inside the constructor, so no instance exists with an unusable target.
            this.Check();
        }
        #endregion
        #region 入力情報チェック

        private void Check()
        {
            // The target is checked first because the source and backup checks copy its FileName.
            this.CheckTarget();
            this.CheckSource();
            this.CheckBackup();
        }

        private void CheckTarget()
        {
            if ((this._target == null) || 
                String.IsNullOrEmpty(this._target.Path) || 
                String.IsNullOrEmpty(this._target.FileName))
            {
                // A null target, or one with an empty Path or FileName, aborts construction with a
                // plain Exception.
                throw new System.Exception();
            }
        }

        private void CheckSource()
        {
            // A null source becomes a blank object that the next two steps fill; a source given by
            // the caller is filled in place.
            if (this._source == null)
            {
                this._source = new PatchFileInfo(String.Empty, String.Empty);
            }
            if (String.IsNullOrEmpty(this._source.RawPath))
            {
                this._source.RawPath = "[PATCH_EXEC_ROOT]";
            }
            if (String.IsNullOrEmpty(this._source.FileName))
            {
                // Example: a target with FileName a.dll and a source with no name gives a source
                // named a.dll under the exec root token.
                this._source.FileName = this._target.FileName;
            }
        }

        private void CheckBackup()
        {
            if (this._backup == null)
            {
                this._backup = new PatchFileInfo(String.Empty, String.Empty);
            }
            if (String.IsNullOrEmpty(this._backup.RawPath))
            {
                this._backup.RawPath = "[PATCH_BACKUP_ROOT]";
            }
            if (String.IsNullOrEmpty(this._backup.FileName))
            {
                this._backup.FileName = this._target.FileName;
            }
        }
        #endregion

    }
}
