/*
 * Registry roots a registry setting can target; None means unset.
 */
namespace Minoza.SOLLATRA.PatchInstaller.Utility
{
    enum RegType:int
    {
        None = 0,
        HKEY_CURRENT_USER = 0x2,
        HKEY_LOCAL_MACHINE = 0x3,
        HKEY_LOCAL_MACHINE_X64 = 0xD
    }
}
