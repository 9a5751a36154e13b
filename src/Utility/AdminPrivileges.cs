/*
 * Reports whether the current Windows identity is in the built-in Administrators role.
 */
using System.Security.Principal;

namespace Minoza.SOLLATRA.PatchInstaller.Utility
{
    static class AdminPrivileges
    {
        internal static bool IsAdmin()
        {
            var identity  = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(identity);

            // Under UAC, an unelevated administrator's filtered token fails this check.
            if (principal.IsInRole(WindowsBuiltInRole.Administrator))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
