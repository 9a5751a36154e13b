/*
 * Lets callers detect, close and restart one application process.
 */
namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    /// <summary>
    /// Process Handler
    /// </summary>
    interface IProcessHandler
    {
        bool ExistsProcess();
        bool AutoExit();
        bool AutoStartup();
    }
}
