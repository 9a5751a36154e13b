/*
 * Single shared process handler for the Windows service named here, with the existence check, stop
 * and start delegated to ProcServiceBase.
 */
namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    class ProcDeviceManager : ProcServiceBase
    {
        private static readonly string serviceName = @"Minoza DVR Service";
        private static ProcDeviceManager _singleInstance = new ProcDeviceManager();

        private ProcDeviceManager() : base(ProcDeviceManager.serviceName)  // 処理外見上防止
        {
        }
        
        internal static ProcDeviceManager GetInstance()
        {
            return _singleInstance;
        }
    }
}
