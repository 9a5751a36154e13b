/*
 * Singleton handler for an application that is found, closed and started through its window. It is
 * configured with two values under one HKEY_LOCAL_MACHINE key. ExistsProcess looks for a window
 * with a fixed name, and AutoExit sends that window a fixed close message. AutoStartup launches
 * SCPClient.exe from GetInstalledPath() with no arguments.
 */
using System.Windows.Forms;
using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Options;
using Minoza.SOLLATRA.PatchInstaller.Utility;

namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    /// <summary>
    /// OAC Clientアプリケーションクラスです。
    /// </summary>
    internal class AppOACClient : SOLLATRAAppBase, IProcessHandler
    {
        #region constructor
        /// <summary>
        /// The instance is created during static initialization, so GetInstance always returns this
        /// same object.
        /// </summary>
        private static AppOACClient _singleInstance = new AppOACClient();
        private static readonly string windowName = "OACCLIENT_WINDOW";
        private static readonly uint closeMsg = 34560;
        private static readonly string execName = "SCPClient.exe";

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        private AppOACClient() : base("OAC Client", new RegistryInfo(RegType.HKEY_LOCAL_MACHINE, @"SOFTWARE\MINOZA\SCPClient\Install", "Path"), new RegistryInfo(RegType.HKEY_LOCAL_MACHINE, @"SOFTWARE\MINOZA\SCPClient\Install", "ProductVersion"), "OAC Client")
        {
        }
        internal static AppOACClient GetInstance()
        {
            return _singleInstance;
        }

        /// <summary>
        /// Each instance has its own WindowAppHandler, which does the window lookup, the close and
        /// the start.
        /// </summary>
        private WindowAppHandler appHandler = new WindowAppHandler();

        #endregion constructor

        #region method

        /// <summary>
        /// 実行中断を行うプロセスを取得します。
        /// </summary>
        /// <returns></returns>
        public override SOLLATRAProcessType GetAutoExitTarget()
        {
            // Reports OAC_Client as the process type to stop.
            return SOLLATRAProcessType.OAC_Client;
        }

        public bool ExistsProcess()
        {
            return appHandler.ExistsWindow(windowName);
        }

        public bool AutoExit()
        {
            return appHandler.AutoExit(windowName, closeMsg);
        }

        public bool AutoStartup()
        {
            string appPath = System.IO.Path.Combine(GetInstalledPath(), execName);
            return appHandler.AutoStartup(appPath, null);
        }

        #endregion method

    }
}
