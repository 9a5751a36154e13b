namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Minoza.SOLLATRA.PatchInstaller.Common;

    /// <summary>
    /// 起動中アプリケーション(ExeFile)を検索し、
    /// プロセスを停止、再起動することを提供する
    /// </summary>
    class SOLLATRAAppHandler
    {
        private SOLLATRAAppType _appType;
        private IList<IProcessHandler> _processList;

        #region constructor
        /// <summary>
        /// The process list is fixed at construction from the application's auto-exit flags.
        /// </summary>
        internal SOLLATRAAppHandler(SOLLATRAAppType type)
        {
            this._appType = type;
            IDSSApp app = AppBuilder.GetAppInfo(this._appType);
            SOLLATRAProcessType target = app.GetAutoExitTarget();
            this._processList = AppBuilder.GetMultiProcessInfo(target);
        }
        #endregion

        #region public method
        /// <summary>
        /// An empty or null list counts as success.
        /// </summary>
        internal bool AutoExit()
        {
            if (this._processList == null || this._processList.Count <= 0)
            {
                return true;
            }
            bool result = true;
            foreach (IProcessHandler app in this._processList)
            {
                // Every process is asked to exit; any one that fails fails the whole.
                result &= app.AutoExit(); //auto exit all process
            }
            return result;
        }

        internal bool AutoStart()
        {
            if (this._processList == null || this._processList.Count <= 0)
            {
                return true;
            }
            bool result = true;
            int cnt = this._processList.Count;
            // Restarts in reverse of exit order; as with exit, any one that fails fails the whole.
            for (int index = cnt - 1; index >= 0; index--)
            {
                IProcessHandler app = this._processList[index]; //startup in reverse order
                result &= app.AutoStartup();
            }
            return result; 
        }
        #endregion
    }
}
