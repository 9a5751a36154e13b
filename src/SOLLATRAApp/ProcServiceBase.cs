/*
 * Adapts a Windows service to the process-handler interface. The name passed by a subclass builds
 * a WindowServiceHandler, and the running check, exit and startup calls go straight to it and
 * return its results unchanged.
 */
using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Data;
using Minoza.SOLLATRA.PatchInstaller.Utility;


namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    class ProcServiceBase : IProcessHandler
    {
        // Service名
        private string _serviceName;
        private WindowServiceHandler _serviceHelper;

        protected ProcServiceBase(string serviceName)
        {
            _serviceName = serviceName;
            // Created once per handler, so all three calls reuse the same service helper.
            _serviceHelper = new WindowServiceHandler(serviceName);
        }

        public bool ExistsProcess()
        {
            return _serviceHelper.IsRunning();
        }

        // Windows Serviceを終了する。
        public bool AutoExit()
        {
            return _serviceHelper.AutoExit();
        }

        // Windows Serviceを起動する。
        public bool AutoStartup()
        {
            return _serviceHelper.AutoStartup();
        }
    }
}
