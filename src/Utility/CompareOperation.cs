/*
 * Comparison operators for version checks, numbered 0 to 6; ANY sets no constraint.
 */
namespace Minoza.SOLLATRA.PatchInstaller.Utility
{
    enum CompareOperation : int
    {
        EQUAL = 0,          // ==
        NOT_EQUAL = 1,      // !=
        GREATER = 2,        // >
        GREATER_OR_EQUAL = 3,    // >=
        LESS = 4,           // <
        LESS_OR_EQUAL = 5,       //  <=
        ANY = 6             //任意のバージョン
    }
}
