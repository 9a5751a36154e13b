/*
 * Central point for the installer's dialogs. ShowMessage looks up a localized text by MessageID
 * and shows it in a message box under the shared title. ShowErrorMessage maps a PatchError to a
 * message ID and fills in the target's name. DispException shows an exception's own message. The
 * options and the title are static state, set through write-only properties, and both the Silent
 * check and the title are read on every call.
 */
using System;
using System.Windows.Forms;

using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Options;
using Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp;

namespace Minoza.SOLLATRA.PatchInstaller.GUI
{
    /// <summary>
    /// Shows the installer's messages; with /q nothing is shown and the default answer is taken.
    /// </summary>
    static class PatchGUI
    {
        /// <summary>
        /// Initialized here so that dialogs can be shown, or suppressed, before Option is assigned.
        /// </summary>
        private static PatchOptions _option = new PatchOptions();
        private static string _dialogTitle = String.Empty;

        internal static PatchOptions Option
        {
            set { _option = value; }
        }

        internal static string DialogTitle
        {
            set { _dialogTitle = value; }
        }

        internal static DialogResult ShowMessage(MessageID id, MessageBoxButtons buttons, MessageBoxIcon icon, DialogResult defaultResult, params string[] args)
        {
            if (_option.Silent)
            {
                // In silent mode the caller's defaultResult stands in for the user's answer.
                return defaultResult;
            }
            string text = Glossary.GetGlossary().GetLocalizeString(id, args);
            return MessageBox.Show(text, _dialogTitle, buttons, icon);
        }

        /// <summary>
        /// The messages that name the target take its application name for {0}.
        /// </summary>
        internal static void ShowErrorMessage(PatchError error)
        {
            // Any PatchError not listed below keeps this internal-error message.
            MessageID id = MessageID.MSG_INTERNAL_ERROR;
            switch (error)
            {
                case PatchError.Admin_Privileges_Required:
                    id = MessageID.MSG_ADMIN_PRIVILEGES_NEEDED;
                    break;
                case PatchError.Target_Not_Installed:
                    id = MessageID.MSG_TARGET_NOT_INSTALLED;
                    break;
                case PatchError.Target_Version_Error:
                // All three version errors share one message.
                case PatchError.Target_Version_Older:
                case PatchError.Target_Version_Newer:
                    id = MessageID.MSG_TARGET_VERSION_ERROR;
                    break;
                case PatchError.Target_App_Running:
                    id = MessageID.MSG_TARGET_IS_RUNNING;
                    break;
                case PatchError.Newer_Patch_Installed:
                    id = MessageID.MSG_NEWER_PATCH_ALREADY_INSTALLED;
                    break;
                case PatchError.Outlook_Version_Older:
                    id = MessageID.MSG_OLDER_OUTLOOK_INSTALLED;
                    break;
            }
            // Empty when the error comes before a target application is known.
            string appName = (AppBuilder.MainTargetApp != null) ? AppBuilder.MainTargetApp.GetApplicationName() : String.Empty;
            // The answer is ignored because the only button is OK.
            ShowMessage(id, MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.OK, appName);
        }

        internal static void DispException(Exception ex)
        {
            if (_option.Silent)
            {
                return;
            }
            MessageBox.Show(ex.Message, _dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
