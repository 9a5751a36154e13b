/*
 * Supplies the display name of a process.
 */
namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    /// <summary>
    /// プロセス表示名の取得
    /// </summary>
    interface IProcessInfo
    {
        string ProcessDispName { get; }
    }
}
