/*
 * Supplies the installer's user-facing English message texts, keyed by MessageID, through a lazily
 * created single instance. The constructor fills a dictionary once. Lookups return the stored text
 * or an empty string, and a second overload fills placeholders such as {0} with String.Format.
 */
using System;
using System.Collections.Generic;

namespace Minoza.SOLLATRA.PatchInstaller.GUI
{
    class Glossary
    {
        /// <summary>
        /// Created on the first GetGlossary call and shared by every later caller.
        /// </summary>
        private static Glossary _glossary = null;
        internal static Glossary GetGlossary(string lang = "ENU")
        {
            if (_glossary == null)
            {
                _glossary = new Glossary(lang);
            }
            return _glossary;
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each MessageID may appear only once in
        /// BuildDictionary.
        /// </summary>
        private Dictionary<MessageID, string> _dictionary = new Dictionary<MessageID, string>();
        private Glossary(string lang)
        {
            BuildDictionary();
        }

        private void BuildDictionary()
        {
            _dictionary.Add(MessageID.MSG_UNINSTALL_CONFIRMATION, "This patch has been installed. Are you sure you want to uninstall the patch?");
            _dictionary.Add(MessageID.MSG_NEWER_PATCH_ALREADY_INSTALLED, "Newer patch is already installed.");
            _dictionary.Add(MessageID.MSG_INSTALLED_SUCCESSFULLY, "The patch has been installed successfully.\n\nTo uninstall the patch, please execute this program again.");
            _dictionary.Add(MessageID.MSG_FAIL_INSTALL, "Fail to install the patch.");
            _dictionary.Add(MessageID.MSG_UNINSTALLED_SUCCESSFULLY, "The patch has been uninstalled successfully.");
            _dictionary.Add(MessageID.MSG_FAIL_UNINSTALL, "Fail to uninstall the patch.");
            _dictionary.Add(MessageID.MSG_ADMIN_PRIVILEGES_NEEDED, "Administrative privileges are required to install the patch.");
            _dictionary.Add(MessageID.MSG_TARGET_NOT_INSTALLED, "{0} is not installed.");
            _dictionary.Add(MessageID.MSG_TARGET_VERSION_ERROR, "This patch cannot be installed with the current application.");
            _dictionary.Add(MessageID.MSG_TARGET_IS_RUNNING, "Please run the program again after {0} is terminated.");
            _dictionary.Add(MessageID.MSG_INTERNAL_ERROR, "An internal error occurred.");
            _dictionary.Add(MessageID.MSG_THIS_PATCH_ALREADY_INSTALLED, "This patch has been already installed.");
            _dictionary.Add(MessageID.MSG_THIS_PATCH_NOT_INSTALLED, "This patch is not installed.");
            _dictionary.Add(MessageID.MSG_INTERNAL_EQUAL_ERROR, "An internal error occurred.\n\nThis patch has been installed.");
            _dictionary.Add(MessageID.MSG_OLDER_OUTLOOK_INSTALLED, "This patch require Outlook 2010 or later.");
        }

        internal string GetLocalizeString(MessageID id)
        {
            if (_dictionary.ContainsKey(id))
            {
                return _dictionary[id];
            }
            // Unknown IDs yield an empty string rather than an exception, so callers show blank
            // text instead of failing.
            return String.Empty;
        }

        internal string GetLocalizeString(MessageID id, params string[] args)
        {
            // Example: MSG_TARGET_NOT_INSTALLED with "ODMS" gives "ODMS is not installed."; an
            // unknown ID formats the empty string and returns empty. Passing fewer arguments than
            // a text has placeholders makes String.Format throw FormatException.
            return String.Format(GetLocalizeString(id), args);
        }
    }
}
