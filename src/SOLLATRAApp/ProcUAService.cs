/*
 * Single shared process handler for the UA_Service Windows service; ProcServiceBase does the
 * checking, stopping and starting.
 */
namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    class ProcUAService : ProcServiceBase
    {
        private static readonly string serviceName = @"UA_Service";

        private static ProcUAService _singleInstance = new ProcUAService();

        private ProcUAService()
            : base(ProcUAService.serviceName)  // 処理外見上防止
        {
        }
        
        internal static ProcUAService GetInstance()
        {
            return _singleInstance;
        }
    }
}
