/*
 * Decides whether a version condition holds. ANY answers true at once, and every other operation
 * maps the sign of v1.CompareTo(v2) to a bool.
 */
using System;

namespace Minoza.SOLLATRA.PatchInstaller.Utility
{
    static class VersionComparer
    {
        /// <summary>
        /// True when "v1 ope v2" holds; ANY holds for every pair.
        /// </summary>
        internal static bool Compare(Version v1, CompareOperation ope, Version v2)
        {
            if (ope == CompareOperation.ANY)
            {
                return true;
            }

            int result = v1.CompareTo(v2);
            switch (ope)
            {
                case CompareOperation.EQUAL:
                    return result == 0;
                case CompareOperation.NOT_EQUAL:
                    return result != 0;
                case CompareOperation.GREATER:
                    return result > 0;
                case CompareOperation.GREATER_OR_EQUAL:
                    return result >= 0;
                case CompareOperation.LESS:
                    return result < 0;
                case CompareOperation.LESS_OR_EQUAL:
                    return result <= 0;
                default:
                    return false;
            }
        }
    }
}
