/*
 * Registry value types a setting may carry; UNKNOWN is zero.
 */
namespace Minoza.SOLLATRA.PatchInstaller.Data
{
    enum RegValueKind : int
    {
        UNKNOWN = 0,
        DWORD = 1,
        STRING = 2,
        EXPANDSTRING = 3,
        BINARY = 4,
        MULTISTRING = 5
    }
}
