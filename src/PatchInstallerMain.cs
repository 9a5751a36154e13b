/*
 * Runs one patch install or uninstall, from reading PatchInfo.xml in the startup folder to the
 * final dialog. The constructor publishes the options and parsed patch info to static slots on
 * PatchGUI, LogHelper and PatchInfoData, so those helpers work before Execute starts. Execute runs
 * a fixed series of gates before anything changes: administrator rights, target version, the OAT
 * registry check, conflicting /i and /u, an ExecMode taken from installed and other-release XML
 * revisions, and running processes. Only then are the target apps stopped and the command list for
 * the mode executed, then committed or rolled back. For an official release, a temporary build
 * found in the TMP XML folder is uninstalled first, and both command sets are committed or rolled
 * back together.
 */
using System;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Windows.Forms;

using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.GUI;
using Minoza.SOLLATRA.PatchInstaller.Utility;
using Minoza.SOLLATRA.PatchInstaller.Data;
using Minoza.SOLLATRA.PatchInstaller.Options;
using Minoza.SOLLATRA.PatchInstaller.Parser;
using Minoza.SOLLATRA.PatchInstaller.Command;
using Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp;

namespace Minoza.SOLLATRA.PatchInstaller
{
	/// <summary>
	/// パッチインストーラのメインクラスです。
	/// </summary>
	internal class PatchInstallerMain
	{
		#region constructor

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="opt">オプション引数。</param>
        /// <exception cref="Exception">生成に失敗しました。</exception>
        internal PatchInstallerMain(PatchOptions opt)
        {
            // オプションが設定されていない場合にはデフォルトオプションを生成します
            if (opt == null) {
                // With no options given, a default PatchOptions is used, so later reads of
                // _options do not see null.
                this._options = new PatchOptions();
            } else {
                this._options = opt;
            }

            // 共通配置のインスタンスを生成します
            PatchGUI.Option = this._options;
            // The GUI and log helpers hold the options statically; they are set first so the error
            // logging in the catch below and every later dialog use these options.
            LogHelper.Option = this._options;

            // 起動フォルダのパッチ情報XMLから生成します
            try {
                // The patch description is read from PatchInfo.xml next to the executable; any
                // failure here is logged and rethrown, so no instance exists without _parser and
                // _patchInfo.
                string path = Path.Combine(Application.StartupPath, PatchInfoXMLFileName);
                this._parser = new PatchInfoXMLParser(path);
                this._patchInfo = this._parser.GetPatchInfo();
                // The parser gets the options after GetPatchInfo, but before Execute calls
                // GetPatchCommandList.
                this._parser.Option = this._options;
                // パッチ情報を設定します
                PatchInfoData.MainPatchInfoData = this._patchInfo;
                // ダイアログタイトルを設定します
                PatchGUI.DialogTitle = this._patchInfo.Title;
            } catch (Exception ex) {
                LogHelper.outErrorLog(ex, "PatchInstallerMain caught an exception!");
                // The bare throw passes the original exception and stack trace on to the caller.
                throw ;
            }
        }

		#endregion constructor

        #region method

        /// <summary>
        /// パッチをインストール／アンインストールします。
        /// </summary>
        internal void Execute()
        {
            // 管理者特権権限の有無をチェックします
            PatchError error = this.CheckPrerequisite();
            // A prerequisite failure is shown here as a dialog, and the run ends with nothing
            // stopped or changed.
            if (PatchError.Success != error) {
                LogHelper.outErrorLog("CheckTargetAppRunningCondition does not return Success.");
                PatchGUI.ShowErrorMessage(error);
                return;
            }

            // コマンドラインオプションをチェックします
            if (0 == CheckCommandLineOption()) {
                LogHelper.outErrorLog("CheckCommandLineOption returned false.");
                return;
            }

            // 実行モードを決定します
            ExecMode execMode = this.GetPatchExecMode();
            // DecideInstallationMode shows its own dialogs for the confirm-uninstall,
            // already-installed, not-installed, newer-installed and equal-revision cases; false
            // ends the run.
            if (false == this.DecideInstallationMode(execMode)) {
                LogHelper.outErrorLog("DecideInstallationMode returned false.");
                return;
            }

            // パッチ適用対象アプリケーション起動中かどうかチェックします（インストール先が対象）
            error = this.CheckTargetAppRunningCondition();
            // The running check has already shown a dialog naming the running application, so only
            // a log entry is written here.
            if (PatchError.Success != error) {
                LogHelper.outErrorLog("CheckTargetAppRunningCondition does not return Success.");
                return;
            }

            // OSを起動して十分待たされた事を考慮します
            WaitOtherProcess();

            // パッチ適用対象アプリケーションを自動終了します
            this._appHandler = new SOLLATRAAppHandler(this._patchInfo.Target.GetTargetApp());
            // The target apps are stopped before any command runs; the failure and success
            // branches below restart them through this same handler, so it must exist before those
            // helpers are called.
            _appHandler.AutoExit();

            // パッチコマンドクラスのリストを取得します
            this._command = this._parser.GetPatchCommandList(execMode);

            // The release type of this patch picks the path: an official release may first remove
            // a temporary build found in the TMP XML folder, and a temporary release runs its own
            // command list directly.
            ReleaseType type = this._patchInfo.Release;
            bool flag = false;

            // インストール済みZRP-XMLをチェックしてコマンドを作る
            if (type == ReleaseType.Official)
            {
                // インストール済みZRP TMPフォルダにXMLがあるかチェック、のちのちアンインストール用
                flag = CheckTemporaryXMLFile();

                // When true, CheckTemporaryXMLFile has already pointed MainPatchInfoData at the
                // temporary build's info and put its uninstall commands in _commandTemp.
                if (flag) // TMPフォルダにXMLがある場合はアンインストールを実施してIKCMPをアンインストール
                {
                    // The temporary build's uninstall is executed here but not committed; on
                    // failure the helper has already rolled it back, restarted the apps and shown
                    // an uninstall-failure message.
                    flag = ExecuteTemporaryUninstall(ExecMode.Uninstall);

                    if (flag == false)
                    {
                        return;
                    }

                    // Restores the shared patch info to this patch, because CheckTemporaryXMLFile
                    // replaced it with the temporary build's info.
                    PatchInfoData.MainPatchInfoData = this._patchInfo;
                    

                    // パッチ適用処理を実行する
                    ExecuteCommandOfficial(execMode);                                           
                }

                else // IKCMPインストールのみ実施
                {
                    // パッチ適用処理を実行する
                    ExecuteCommand(execMode, this._command);
                }
            }
            else if (type == ReleaseType.Temporary)
            {
                // パッチ適用処理を実行する
                ExecuteCommand(execMode, this._command);                                              
            }
           
            
		}

        ///<summary>
        ///旧バージョンをアンインストールする処理
        /// </summary>
        private bool ExecuteTemporaryUninstall(ExecMode mode)
        {
            // Returns true only when _commandTemp exists and its Execute succeeds; that success
            // stays uncommitted until ExecuteCommandOfficial.
            bool flag = false;

            // TMPフォルダからパースしたのXMLからコマンドをつくって実行する
            if (this._commandTemp != null)
            {

                MessageID msgId = MessageID.MSG_UNDEFINED;

                if (this._commandTemp.Execute() == true)
                {  
                    flag = true;                   
                }
                else
                {
                    // 失敗した場合はRollback
                    LogHelper.outInfoLog("command.Execute failed.");
                    // Only the temporary commands are rolled back here, because the new patch's
                    // commands have not run yet.
                    this._commandTemp.Rollback();
                    this._appHandler.AutoStart();

                    // The message follows mode; Execute passes ExecMode.Uninstall, so this failure
                    // is reported as an uninstall failure.
                    if (mode == ExecMode.Install)
                    {
                        msgId = MessageID.MSG_FAIL_INSTALL;
                    }
                    else
                    {
                        msgId = MessageID.MSG_FAIL_UNINSTALL;
                    }

                   
                    PatchGUI.ShowMessage(msgId, MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.OK);
                }
            }
            else
            {
                // With no command list for the TMP build nothing was changed; the applications are
                // started again and the failure is shown.
                this._appHandler.AutoStart();
                PatchGUI.ShowMessage((mode == ExecMode.Install) ? MessageID.MSG_FAIL_INSTALL : MessageID.MSG_FAIL_UNINSTALL, MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.OK);
            }

            return flag;
        }

        ///<summary>
        ///最新バージョンをインストールする処理
        /// </summary>
        private void ExecuteCommandOfficial(ExecMode mode)
        {
            // The temporary build's uninstall has already executed by the time this runs, so every
            // branch has to either commit or roll back _commandTemp as well.
            MessageID msgId = MessageID.MSG_UNDEFINED;

            // インストール処理をする
            if (this._command != null)
            {

                // パッチ適用に成功した場合
                if (this._command.Execute() == true)
                {
                    // TMPフォルダの正式版をインストールしていた場合
                    if (this._commandTemp != null)
                    {
                        LogHelper.outInfoLog("command.Execute succeeded.");
                        // The temporary commands are committed only after the new patch's Execute
                        // succeeds, so removing the old build and installing the new one become
                        // final together.
                        this._commandTemp.Commit();
                    }

                    LogHelper.outInfoLog("command.Execute succeeded.");
                    this._command.Commit();
                    // The apps are restarted before the success message, and any startup requested
                    // on the command line runs only after that message.
                    this._appHandler.AutoStart();

                    if (mode == ExecMode.Install)
                    {
                        msgId = MessageID.MSG_INSTALLED_SUCCESSFULLY;
                    }
                    else
                    {
                        msgId = MessageID.MSG_UNINSTALLED_SUCCESSFULLY;
                    }

                    PatchGUI.ShowMessage(msgId, MessageBoxButtons.OK, MessageBoxIcon.Information, DialogResult.OK);
                    ExecuteExeByCommandLineOption();
                }

                // 失敗した場合
                else
                {
                    // 失敗した場合はRollback
                    LogHelper.outInfoLog("command.Execute failed.");
                    // The new patch's commands are rolled back first, then the temporary build's,
                    // which is the reverse of the order they ran in.
                    this._command.Rollback();

                    // TMPフォルダの正式版をインストールしていた場合
                    if (this._commandTemp != null)
                    {
                        LogHelper.outInfoLog("command.Execute failed.");
                        this._commandTemp.Rollback();
                    }

                    this._appHandler.AutoStart();

                    if (mode == ExecMode.Install)
                    {
                        msgId = MessageID.MSG_FAIL_INSTALL;
                    }
                    else
                    {
                        msgId = MessageID.MSG_FAIL_UNINSTALL;
                    }

                    PatchGUI.ShowMessage(msgId, MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.OK);
                }
            }
            // 失敗した場合はRollback
            else
            {
                // コマンドがNULLの場合
                if (this._commandTemp != null)
                {
                    // With no command list for the new patch, the temporary uninstall that already
                    // ran is rolled back, so the temporary build stays in place.
                    LogHelper.outInfoLog("command.Execute failed.");
                    this._commandTemp.Rollback();
                    this._appHandler.AutoStart();

                    if (mode == ExecMode.Install)
                    {
                        msgId = MessageID.MSG_FAIL_INSTALL;
                    }
                    else
                    {
                        msgId = MessageID.MSG_FAIL_UNINSTALL;
                    }

                    PatchGUI.ShowMessage(msgId, MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.OK);
                }
            }
        }

        ///<summary>
        ///今までどおりのコマンド処理
        /// </summary>
        private void ExecuteCommand(ExecMode mode, ICommand command)
        {

            // インストール処理をする
            if (command != null)
            {
                // Runs one command list with no temporary build involved; a null list changes
                // nothing and is reported as a failure.
                MessageID msgId = MessageID.MSG_UNDEFINED;

                // パッチ適用に成功した場合
                if (command.Execute() == true)
                {
                    LogHelper.outInfoLog("command.Execute succeeded.");
                    // Commit is called only after Execute returns true; on false, Rollback is
                    // called on the same command object instead.
                    command.Commit();
                    // The apps are restarted before the result dialog in both branches.
                    this._appHandler.AutoStart();

                    if (mode == ExecMode.Install)
                    {
                        msgId = MessageID.MSG_INSTALLED_SUCCESSFULLY;
                    }
                    else
                    {
                        msgId = MessageID.MSG_UNINSTALLED_SUCCESSFULLY;
                    }

                    PatchGUI.ShowMessage(msgId, MessageBoxButtons.OK, MessageBoxIcon.Information, DialogResult.OK);
                    // The command-line startup runs only after a successful install or uninstall;
                    // its bool result is not checked here.
                    ExecuteExeByCommandLineOption();
                }
                // 失敗した場合
                else
                {
                    // 失敗した場合はRollback
                    LogHelper.outInfoLog("command.Execute failed.");
                    command.Rollback();
                    this._appHandler.AutoStart();

                    if (mode == ExecMode.Install)
                    {
                        msgId = MessageID.MSG_FAIL_INSTALL;
                    }
                    else
                    {
                        msgId = MessageID.MSG_FAIL_UNINSTALL;
                    }

                    PatchGUI.ShowMessage(msgId, MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.OK);
                }
            }
            else
            {
                // With no command list nothing was changed; the applications are started again and
                // the failure is shown.
                this._appHandler.AutoStart();
                PatchGUI.ShowMessage((mode == ExecMode.Install) ? MessageID.MSG_FAIL_INSTALL : MessageID.MSG_FAIL_UNINSTALL, MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.OK);
            }
        }

        /// <summary>
        /// TMPフォルダにパッチ情報XMLがあるかチェックし、あればアンインストール用コマンドを作成する
        /// </summary>
        /// <returns></returns>
        private bool CheckTemporaryXMLFile()
        {
            // ExpandPath resolves the [PATCH_TEMP_XML_ROOT] token to the folder where a temporary
            // build keeps its PatchInfo.xml.
            ExpandPath ePath = new ExpandPath(TEMP_XML_ROOT);
            string xmlRootPath = ePath.GetExpandPath();
            string xmlFilePath = Path.Combine(xmlRootPath, PatchInfoXMLFileName);

            if (File.Exists(xmlFilePath))
            {
                PatchInfoXMLParser parser = new PatchInfoXMLParser(xmlFilePath);

                // This overwrites the shared MainPatchInfoData with the temporary build's info,
                // and Execute restores it later; the uninstall command list is built from the same
                // parser.
                PatchInfoData.MainPatchInfoData = parser.GetPatchInfo();
                this._commandTemp = parser.GetPatchCommandList(ExecMode.Uninstall);
                // True means only that the file exists; a null command list is handled later by
                // ExecuteTemporaryUninstall.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Xmlのパスを取得する
        /// </summary>
        /// <returns></returns>
        private string GetInstalledPatchInfoXMLPath()
        {
            ExpandPath ePath = new ExpandPath(INSTALLED_XML_ROOT);
            string xmlRootPath = ePath.GetExpandPath();
            string xmlFilePath = Path.Combine(xmlRootPath, PatchInfoXMLFileName);
            return xmlFilePath;
        }
        /// <summary>
        /// インストール済みのバージョンを取得する
        /// </summary>
        /// <returns></returns>
        private PatchInfoData GetInstalledPatchInfo()
        {
            try
            {
                // The installed patch's XML is read from the folder the [PATCH_INSTALLED_XML_ROOT]
                // token resolves to.
                string xmlFilePath = GetInstalledPatchInfoXMLPath();

                if (File.Exists(xmlFilePath))
                {
                    PatchInfoXMLParser parser = new PatchInfoXMLParser(xmlFilePath);
                    return parser.GetPatchInfo();
                }
            }
            catch (Exception ex)
            {
                // A failure to read the installed XML is shown to the user and then treated as
                // nothing installed: null sends GetPatchExecMode into its no-installed-patch
                // branch.
                PatchGUI.DispException(ex);
            }

            return null;
        }

        /// <summary>
        /// パッチの実行モードを取得します。
        /// </summary>
        /// <returns>実行モード</returns>
        private ExecMode GetPatchExecMode()
        {
            // Xmlファイルからリビジョンを取得する
            uint temporaryRevision = 0;
            // The comparison revision comes from the other release type's XML: an official patch
            // compares with the temporary one and a temporary patch with the official one; a
            // missing file, or any other release type, leaves 0.
            if (ReleaseType.Official == this._patchInfo.Release)
            {
                temporaryRevision = GetXMLRevision(ReleaseType.Temporary);
            }
            else if (ReleaseType.Temporary == this._patchInfo.Release)
            {
                temporaryRevision = GetXMLRevision(ReleaseType.Official);
            }

            // インストール済みパッチを取得
            PatchInfoData installedPatchInfo = GetInstalledPatchInfo();

            if (installedPatchInfo != null)
            {
                // Revisions are compared only when the installed patch has the same GUID; a
                // different GUID falls through to Install without checking the other release.
                if (this._patchInfo.GUID == installedPatchInfo.GUID)
                {
                    // 選択したパッチがインストール済みパッチと同じものだったら、アンインストールモードを返す
                    if (this._patchInfo.Revision == installedPatchInfo.Revision)
                    {
                        // Example: installed revision 5 and this patch at revision 5 gives
                        // Uninstall; this patch at revision 4 gives Unknown.
                        return ExecMode.Uninstall;
                    }

                    // 選択したパッチがインストール済みアパッチより小さかったら、Unknownを返す
                    if (this._patchInfo.Revision < installedPatchInfo.Revision)
                    {
                        return ExecMode.Unknown;
                    }


                    // 選択したパッチが一時パッチと同じだったらEqualを返す
                    if (this._patchInfo.Revision == temporaryRevision)
                    {
                        // Example: this patch at revision 7, installed at 5 and the other release
                        // at 7 gives Equal; the other release at 9 gives Unknown; at 6 or absent
                        // (0), the result is Install.
                        return ExecMode.Equal;
                    }

                    // 選択したパッチが一時パッチより小さかったら、Unknownを返す
                    if (this._patchInfo.Revision < temporaryRevision)
                    {
                        return ExecMode.Unknown;
                    }
                }
            }
            // アンインストール対象のインストール済みパッチがない場合
            else
            {
                // 選択したパッチが一時パッチと同じだったら、Equalを返す。
                if (this._patchInfo.Revision == temporaryRevision)
                {
                    // With nothing installed, only the other release's revision counts; if its XML
                    // is absent that revision is 0, so a patch whose revision is 0 gets Equal.
                    return ExecMode.Equal;
                }

                // 選択したパッチが一時パッチより小さかったら、Unknownを返す
                if (this._patchInfo.Revision < temporaryRevision)
                {
                    return ExecMode.Unknown;
                }
            }

            return ExecMode.Install;        // インストール
        }

        /// <summary>
        /// Getting Official Version
        /// </summary>
        /// <param name="type">Type</param>
        /// <returns>revision</returns>
        private uint GetXMLRevision(ReleaseType type)
        {
            // Stays 0 when the XML file does not exist, so any patch revision above 0 compares as
            // newer.
            uint revision = 0;

            ExpandPath ePath;
            
            // Official reads from [PATCH_OFFI_XML_ROOT]; every other type, including Temporary,
            // reads from [PATCH_TEMP_XML_ROOT].
            if (ReleaseType.Official == type)
            {
                ePath = new ExpandPath(OFFICIAL_XML_ROOT);
            }
            else
            {
                ePath = new ExpandPath(TEMP_XML_ROOT);
            }

            string xmlRootPath = ePath.GetExpandPath();

            string xmlFilePath = Path.Combine(xmlRootPath, PatchInfoXMLFileName);

            if (File.Exists(xmlFilePath))
            {
                PatchInfoXMLParser parser = new PatchInfoXMLParser(xmlFilePath);

                revision = parser.GetPatchInfo().Revision;
            }

            return revision;
            
        }

        /// <summary>
        /// パッチインストーラが動作するために「PCにインストールされているパッチ適用対象アプリケーション
        /// の情報」の取得、および、アンインストールに必要な情報の取得が試まれます。
        /// </summary>
        /// <returns>パッチエラー情報</returns>
        private PatchError CheckPrerequisite()
        {
            // The checks run in order and stop at the first failure: administrator rights, then
            // target installation and version, then the registry check, which runs only in
            // OATMode.
            PatchError error = this.CheckAdministrativePrivileges();
            if (PatchError.Success != error) {
                return error;
            }
            // Besides the version check, this stores the installed target's info in
            // AppBuilder.MainTargetApp.
            error = this.CheckTargetAppConditions();
            if (PatchError.Success != error) {
                return error;
            }
            if (this._options.OATMode) {
                error = this.CheckOutlookVersion();
            }
            return error;
        }

        /// <summary>
        /// 管理者特権権限の有無をチェックします
        /// </summary>
        /// <returns>管理者特権なしエラー</returns>
        private PatchError CheckAdministrativePrivileges()
        {
            if (false == AdminPrivileges.IsAdmin()) {
                return PatchError.Admin_Privileges_Required;
            }

            return PatchError.Success;
        }

        /// <summary>
        /// Returns Outlook_Version_Older as soon as one of the four listed InstallRoot keys opens
        /// under HKEY_LOCAL_MACHINE; an exception while opening a key is logged and the next key is
        /// tried. Success means no key was found.
        /// </summary>
        private PatchError CheckOutlookVersion()
        {
            List<string> regList = new List<string>();
            
            regList.Add("SOFTWARE\\Microsoft\\Office\\9.0\\Outlook\\InstallRoot");
            regList.Add("SOFTWARE\\Microsoft\\Office\\10.0\\Outlook\\InstallRoot");
            regList.Add("SOFTWARE\\Microsoft\\Office\\11.0\\Outlook\\InstallRoot");
            regList.Add("SOFTWARE\\Microsoft\\Office\\12.0\\Outlook\\InstallRoot");

            RegistryKey registryKey = null;

            foreach (string regName in regList)
            {
                try
                {
                    registryKey = Registry.LocalMachine.OpenSubKey(regName);
                    if (null != registryKey)
                    {
                        return PatchError.Outlook_Version_Older;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.outErrorLog(ex, "CheckTargetAppRunningCondition caught an exception!");
                }
                finally
                {
                    // The finally block closes an opened key, including on the early return.
                    if (null != registryKey)
                    {
                        registryKey.Close();
                        registryKey = null;
                    }
                }
            }


            return PatchError.Success;
        }

        /// <summary>
        /// パッチ適用対象アプリケーションの適用条件をチェックします。
        /// </summary>
        /// <returns>パッチエラー情報</returns>
        private PatchError CheckTargetAppConditions()
        {
            PatchTarget target = this._patchInfo.Target;
            if (null != target) {

                // The installed application's info is looked up from the target kind named in the
                // XML and stored in the shared AppBuilder.MainTargetApp before its version is
                // checked.
                IDSSApp installed = AppBuilder.GetAppInfo(target.GetTargetApp());
                AppBuilder.MainTargetApp = installed;

                PatchError error = this.CheckTargetAppVersionCondition(target, installed);
                
                return error;

            }
            // コンストラクタ時にXMLチェック行われているはずなので、ここに来ることは無いはず
            return PatchError.Patch_Internal_Error;
        }

        /// <summary>
        /// パッチ適用対象の適用バージョン条件をチェックします。
        /// </summary>
        /// <param name="target">XMLパッチ情報ターゲット</param>
        /// <param name="installed">適用対象アプリケーション情報</param>
        /// <returns>パッチエラー情報</returns>
        private PatchError CheckTargetAppVersionCondition(PatchTarget target, IDSSApp installed)
        {
            // A target that is not installed gives Target_Not_Installed. Otherwise the installed
            // version is the left operand and the XML's expected version the right operand of the
            // XML's compare operation.
            if (installed.IsInstalled()) {
                Version expectVersion = target.GetVersion();
                Version installVersion = installed.GetVersion();
                CompareOperation operation = target.GetCompareOperation();

                if (VersionComparer.Compare(installVersion, operation, expectVersion)) {
                    return PatchError.Success;
                }
                return PatchError.Target_Version_Error;
            }

            return PatchError.Target_Not_Installed;
        }

        /// <summary>
        /// パッチ適用対象が起動しているかをチェックします。
        /// </summary>
        /// <returns></returns>
        private PatchError CheckTargetAppRunningCondition()
        {
            // The processes to check come from the target's confirm-exit process type; the first
            // one found running ends the check with a dialog and Target_App_Running.
            IDSSApp target = AppBuilder.GetAppInfo(this._patchInfo.Target.GetTargetApp());

            SOLLATRAProcessType confirmTarget = target.GetConfirmExitTarget();

            IList<IProcessHandler> procList = AppBuilder.GetMultiProcessInfo(confirmTarget);
            foreach (IProcessHandler item in procList) {
                if (item.ExistsProcess()) {
                    // In silent mode, the two handler types are asked again through
                    // CheckExistsProcess; false skips that process as not running, while an
                    // exception is logged and the process still counts as running.
                    if (this._options.Silent) {
                        try {
                            if (item is AppODMSDM) {
                                AppODMSDM handler = item as AppODMSDM;
                                if (false == handler.CheckExistsProcess(6, 500)) {
                                    LogHelper.outInfoLog("DM.CheckExistsProcess retruned false.");
                                    continue;
                                }
                                LogHelper.outInfoLog("DM.CheckExistsProcess retruned true.");
                            } else if (item is AppODMSTM) {
                                AppODMSTM handler = item as AppODMSTM;
                                if (false == handler.CheckExistsProcess(6, 500)) {
                                    LogHelper.outInfoLog("TM.CheckExistsProcess retruned false.");
                                    continue;
                                }
                                LogHelper.outInfoLog("TM.CheckExistsProcess retruned true.");
                            }
                        } catch (Exception ex) {
                            LogHelper.outErrorLog(ex, "CheckTargetAppRunningCondition caught an exception!");
                        }
                    }

                    // The name in the dialog is the IDSSApp application name, else the
                    // IProcessInfo display name, else this fixed default.
                    string appName = "ODMSR7";
                    IDSSApp dssApp = item as IDSSApp;
                    if (null != dssApp) {
                        appName = dssApp.GetApplicationName();
                    } else {
                        IProcessInfo processInfo = item as IProcessInfo;
                        if (null != processInfo) {
                            appName = processInfo.ProcessDispName;
                        }
                    }
                    PatchGUI.ShowMessage(MessageID.MSG_TARGET_IS_RUNNING, MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.OK, appName);
                    return PatchError.Target_App_Running;
                }
            }
            return PatchError.Success;
        }
        
        /// <summary>
        /// インストール／アンインストールの続行可否を判断します。
        /// </summary>
        /// <param name="mode">実行モード</param>
        /// <returns>True for continue／False for stop.</returns>
        private bool DecideInstallationMode(ExecMode mode)
        {
            // True continues the run; Install without /u, and any mode not tested below, keep this
            // default.
            bool result = true;

            if (ExecMode.Uninstall == mode) {
                // With /i, a patch that is already installed only gets an information message;
                // without /i, the user has to answer Yes for the uninstall to go on.
                if (this._options.SpecifiedInstall) {
                    PatchGUI.ShowMessage(MessageID.MSG_THIS_PATCH_ALREADY_INSTALLED, MessageBoxButtons.OK, MessageBoxIcon.Information, DialogResult.OK);
                    result = false;
                } else {
                    DialogResult ret = PatchGUI.ShowMessage(MessageID.MSG_UNINSTALL_CONFIRMATION, MessageBoxButtons.YesNo, MessageBoxIcon.Question, DialogResult.Yes);
                    if (DialogResult.Yes != ret) {
                        result = false;
                    }
                }
            } else if (ExecMode.Unknown == mode) {
                PatchGUI.ShowMessage(MessageID.MSG_NEWER_PATCH_ALREADY_INSTALLED, MessageBoxButtons.OK, MessageBoxIcon.Information, DialogResult.OK);
                result = false;
            } else if (ExecMode.Install == mode) {
                // /u asked for an uninstall, but this patch is not installed, so the run stops.
                if (this._options.SpecifiedUninstall) {
                    PatchGUI.ShowMessage(MessageID.MSG_THIS_PATCH_NOT_INSTALLED, MessageBoxButtons.OK, MessageBoxIcon.Information, DialogResult.OK);
                    result = false;
                }
            } else if (ExecMode.Equal == mode) {
                PatchGUI.ShowMessage(MessageID.MSG_INTERNAL_EQUAL_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Information, DialogResult.OK);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// パッチコマンドラインオプションaファイル実行を行います。
        /// </summary>
        /// <returns></returns>
        private bool ExecuteExeByCommandLineOption()
        {
            // コマンドラインオプションにより自動インストールが指定されている場合
            if (this._options.ExecuteDM == true && this._options.ExecuteTM == true) {
                // Giving /d and /t together is rejected before anything is started.
                LogHelper.outErrorLog("Detected /d and /t");
                return false;
            }

            // A nonzero PatchNumber sends the startup through AppODMSPatch; this path needs /u and
            // a patch number that IsValid accepts for the target version string.
            if (0 != this._options.PatchNumber) {
                LogHelper.outInfoLog(string.Format("PatchNumber is [{0}].", this._options.PatchNumber));
                if (false == this._options.SpecifiedUninstall) {
                    LogHelper.outErrorLog("/u not found.");
                    return false; // IKCMPは必ずアンインストールモードで実行される
                }

                string patchVersion = this._patchInfo.Target.GetVersion().ToString();
                AppODMSPatch patch = AppODMSPatch.GetInstance();
                if (false == patch.IsValid(patchVersion, this._options.PatchNumber))
                {
                    LogHelper.outErrorLog("patch.IsValid returns false.");
                    return false;
                }

                // There is a fixed 2000 ms pause before the AppODMSPatch instance runs.
                Thread.Sleep(2000);

                if (false == patch.Execute(this._options.ExecuteDM, this._options.ExecuteTM, this._options.OutputLog))
                {
                    LogHelper.outErrorLog("patch.Execute returns false.");
                    return false;
                }
            } else {
                // Without a patch number, /d or /t starts the matching application manually; a
                // failed start is only logged, and the method still returns true.
                bool result = true;
                if (this._options.ExecuteDM) {
                    LogHelper.outInfoLog("ExecuteDM mode");
                    AppODMSDM appODMSDM = AppODMSDM.GetInstance();
                    result = appODMSDM.ManualStartup();
                } else if (this._options.ExecuteTM) {
                    LogHelper.outInfoLog("ExecuteTM mode");
                    AppODMSTM appODMSTM = AppODMSTM.GetInstance();
                    result = appODMSTM.ManualStartup();
                }
                if (false == result) {
                    LogHelper.outErrorLog("ManualStartup returns false.");
                }
            }

            return true;
        }

        /// <summary>
        /// 他プロセスへの考慮を行います。
        /// </summary>
        private void WaitOtherProcess()
        {
            // The 3000 ms pause applies only to a silent /i run that also asks, with /d or /t, for
            // an application to be started.
            if (this._options.Silent && this._options.SpecifiedInstall) {
                if (this._options.ExecuteDM || this._options.ExecuteTM) {
                    // OS起動直後の数秒は他プロセスが動いていることを考慮した
                    Thread.Sleep(3000);
                }
            }
        }

        /// <summary>
        /// コマンドラインオプションをチェックする
        /// </summary>
        /// <returns>オプション不正の場合は０を返す</returns>
        private int CheckCommandLineOption()
        {
            //===========================================================================
            // if install /i mode and uninstall /u mode, terminate.
            //===========================================================================
            if (this._options.SpecifiedInstall && this._options.SpecifiedUninstall) {
                // Returns 0 only when /i and /u are both given, and 1 otherwise.
                LogHelper.outErrorLog("Detected /i and /u");
                return 0;
            }

            return 1;
        }

        #region Expand file path test
        /// <summary>
        /// ファイルパスオブジェクト拡張のテストを行います。
        /// </summary>
        private void ExpandPathTest()
        {
            // Stops and restarts the AppFD and AppDD4 applications through their handlers, then
            // expands the [PATCH_BACKUP_ROOT] token twice without using either result.
            AppFD sollatra = AppFD.GetInstance();
            sollatra.AutoExit();
            sollatra.AutoStartup();

            // IProcessHandlerを実装しているクラスは動きます。
            IProcessHandler sollatra2 = AppDD4.GetInstance();
            sollatra2.AutoExit();
            sollatra2.AutoStartup();

            ExpandPath ep = new ExpandPath("[PATCH_BACKUP_ROOT]");
            string str1 = ep.GetExpandPath();
            string str2 = ep.GetExpandPath();
        }
        #endregion Expand file path test

        #endregion method

        #region member

        /// <summary>
        /// The bracketed strings are tokens that ExpandPath.GetExpandPath turns into folders; each
        /// folder is looked up for a file named PatchInfoXMLFileName.
        /// </summary>
        private static readonly string PatchInfoXMLFileName = "PatchInfo.xml";
        private static readonly string INSTALLED_XML_ROOT = "[PATCH_INSTALLED_XML_ROOT]";
        private static readonly string TEMP_XML_ROOT = "[PATCH_TEMP_XML_ROOT]";
        private static readonly string OFFICIAL_XML_ROOT = "[PATCH_OFFI_XML_ROOT]";
        /// <summary>
        /// _options, _parser and _patchInfo are set once in the constructor, while _command,
        /// _commandTemp and _appHandler are filled in during Execute.
        /// </summary>
        private PatchOptions _options;
        private PatchInfoXMLParser _parser;
        private PatchInfoData _patchInfo;
        private ICommand _command;

        // TMPにある、インストール済みの
        private ICommand _commandTemp;
        /// <summary>
        /// Created in Execute before any command runs, and used to restart the target apps after
        /// success, rollback or a missing command list.
        /// </summary>
        private SOLLATRAAppHandler _appHandler;
        #endregion member
    }
}
