/*
 * Holds two versions and a comparison operator fixed at construction, and on each Check hands all
 * three to VersionComparer, returning its result as the condition outcome.
 */
using System;
using Minoza.SOLLATRA.PatchInstaller.Utility;

namespace Minoza.SOLLATRA.PatchInstaller.Command.Conditions
{
    class ConditionVersionCompare : ICondition
    {
        private Version _v1;
        private Version _v2;
        private CompareOperation _ope;
        internal ConditionVersionCompare(Version v1, CompareOperation ope, Version v2)
        {
            _v1 = v1;
            _ope = ope;
            _v2 = v2;
        }
        public bool Check()
        {
            return VersionComparer.Compare(_v1, _ope, _v2);
        }
    }
}
