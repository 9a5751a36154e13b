/*
 * Loads a patch XML file once and lazily builds from it the patch description and the install or
 * uninstall command, caching each result. The work is handed to PatchInfoParser and
 * PatchCommandListParser, which both receive the same loaded document. Load errors are swallowed,
 * so those parsers receive a null document.
 */
namespace Minoza.SOLLATRA.PatchInstaller.Parser
{
    using System;
    using System.Xml;
    using Minoza.SOLLATRA.PatchInstaller.Command;
    using Minoza.SOLLATRA.PatchInstaller.Data;
    using Minoza.SOLLATRA.PatchInstaller.Common;
    using Minoza.SOLLATRA.PatchInstaller.Options;
    using Minoza.SOLLATRA.PatchInstaller.Command.Task;
    using Minoza.SOLLATRA.PatchInstaller.Command.Conditions;

    /// <summary>
    /// patch.xml をパースしてPatchInfoDataを生成する
    /// </summary>
    class PatchInfoXMLParser
    {
        private string _xmlFile;
        private XmlDocument _xmlDoc;
        private PatchInfoData _patchInfo;
        private ICommand _patchInstallCommand;
        private ICommand _patchUninstallCommand;

        /// <summary>
        /// Default options apply unless Option is set before the first GetPatchCommandList call for
        /// a mode; a cached command is not rebuilt when options change later.
        /// </summary>
        private PatchOptions _option = new PatchOptions();

        internal PatchOptions Option
        {
            set { this._option = value; }
        }

        #region constructor
        internal PatchInfoXMLParser(string file)
        {
            this._xmlFile = file;
            try
            {
                this._xmlDoc = new XmlDocument();
                this._xmlDoc.Load(this._xmlFile);
            }
            catch (Exception)
            {
                // A missing or malformed file does not throw here.
                this._xmlDoc = null;
            }
        }
        #endregion

        #region public method

        internal PatchInfoData GetPatchInfo()
        {
            if (this._patchInfo == null)
            {
                // A null result is not cached, so parsing is retried on the next call.
                this._patchInfo = this.ParsePatchInfo();
            }
            return this._patchInfo;
        }

        internal ICommand GetPatchCommandList(ExecMode mode)
        {
            // The install and uninstall commands are cached separately, and each is built on its
            // first request.
            if (mode == ExecMode.Install)
            {
                if (this._patchInstallCommand == null)
                {
                    this._patchInstallCommand = this.ParsePatchCommandList(mode);
                }
                return this._patchInstallCommand;
            }
            else if (mode == ExecMode.Uninstall)
            {
                if (this._patchUninstallCommand == null)
                {
                    this._patchUninstallCommand = this.ParsePatchCommandList(mode);
                }
                return this._patchUninstallCommand;
            }
            else
            {
                // Other modes get null and are never cached.
                return null;
            }
        }
        #endregion

        #region private method
        private PatchInfoData ParsePatchInfo()
        {
            PatchInfoParser parser = new PatchInfoParser(this._xmlDoc);
            return parser.Parse();
        }

        private ICommand ParsePatchCommandList(ExecMode mode)
        {
            PatchCommandListParser parser = new PatchCommandListParser(this._xmlDoc);
            return parser.Parse(mode, this._option);
        }
        #endregion
    }
}
