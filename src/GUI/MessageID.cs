/*
 * Numeric IDs for the installer's messages, stored as uint, with 0 as undefined and 1 as internal
 * error.
 */
namespace Minoza.SOLLATRA.PatchInstaller.GUI
{
    enum MessageID : uint
    {
        MSG_UNDEFINED = 0,
	    MSG_INTERNAL_ERROR =1,
	    /// <summary>
	    /// The remaining IDs run without gaps from 100 to 113.
	    /// </summary>
	    MSG_UNINSTALL_CONFIRMATION = 100,
	    MSG_NEWER_PATCH_ALREADY_INSTALLED = 101,
	    MSG_INSTALLED_SUCCESSFULLY = 102,
	    MSG_FAIL_INSTALL = 103,
	    MSG_UNINSTALLED_SUCCESSFULLY = 104,
	    MSG_FAIL_UNINSTALL = 105,
	    MSG_ADMIN_PRIVILEGES_NEEDED = 106,
	    MSG_TARGET_NOT_INSTALLED=107,
	    MSG_TARGET_VERSION_ERROR=108,
	    MSG_TARGET_IS_RUNNING=109,
        MSG_THIS_PATCH_ALREADY_INSTALLED = 110,
        MSG_THIS_PATCH_NOT_INSTALLED=111,
        MSG_INTERNAL_EQUAL_ERROR =112,
        MSG_OLDER_OUTLOOK_INSTALLED=113
    }
}
