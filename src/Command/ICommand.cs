namespace Minoza.SOLLATRA.PatchInstaller.Command
{
    /// <summary>
    /// tasks collection
    /// </summary>
    interface ICommand
    {
        /// <summary>
        /// Execute runs the work; Commit finalises it; Rollback undoes it.
        /// </summary>
        bool Execute();
        bool Commit();
        bool Rollback();
    }
}
