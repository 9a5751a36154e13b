/*
 * Patch release kinds: unknown, official product release, or temporary patch.
 */
namespace Minoza.SOLLATRA.PatchInstaller.Data
{
    enum ReleaseType : int
    {
        Unknown = 0,    //不明
        Official=1,     //製品版
        Temporary=2     //仮パッチ
    }
}
