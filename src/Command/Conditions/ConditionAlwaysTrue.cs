/*
 * A condition whose Check passes every time.
 */
namespace Minoza.SOLLATRA.PatchInstaller.Command.Conditions
{
    class ConditionAlwaysTrue : ICondition
    {
        public bool Check()
        {
            return true;
        }
    }
}
