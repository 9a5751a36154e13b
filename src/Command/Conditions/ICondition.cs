/*
 * A test that a task runs first; true lets it proceed.
 */
namespace Minoza.SOLLATRA.PatchInstaller.Command.Conditions
{
    interface ICondition
    {
        bool Check();
    }
}
