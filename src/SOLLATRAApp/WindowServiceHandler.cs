/*
 * Stops a Windows service and later starts it again through ServiceHelper, remembering whether
 * this handler was the one that stopped it. AutoExit must run before AutoStartup, since
 * AutoStartup starts the service again only after a stop made by AutoExit.
 */
using System.Threading;
using Minoza.SOLLATRA.PatchInstaller.Utility;

namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    class WindowServiceHandler
    {
        internal WindowServiceHandler(string serviceName)
        {
            _serviceName = serviceName;
            _serviceHelper = new ServiceHelper(serviceName);
        }

        private bool _exitDone = false;
        private string _serviceName;
        private ServiceHelper _serviceHelper;

        internal bool IsRunning()
        {
            ServiceHelper.ServiceState state = _serviceHelper.QueryServiceState();
            if (state == ServiceHelper.ServiceState.Running)
            {
                return true;
            }
            return false;
        }

        internal bool AutoExit()
        {
            if (IsRunning())
            {
                ServiceHelper.ServiceState state =_serviceHelper.StopService();
                // StopPending also counts as success, and the 500 ms sleep follows before the stop
                // is recorded.
                if (state == ServiceHelper.ServiceState.Stopped ||
                    state == ServiceHelper.ServiceState.StopPending)
                {
                    Thread.Sleep(500);
                    _exitDone = true;
                    return true;
                }
                return false;
            }
            // A service that is not running is left alone and reported as success; _exitDone stays
            // false, so AutoStartup will not start it.
            return true;
        }

        internal bool AutoStartup()
        {
            if (_exitDone)
            {
                ServiceHelper.ServiceState state =_serviceHelper.StartService();
                if (state == ServiceHelper.ServiceState.Running)
                {
                    return true;
                }
                return false;
            }
            return true;
        }
    }
}
