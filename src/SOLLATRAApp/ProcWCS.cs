/*
 * Singleton for the WirelessCommunicationService service, with all behaviour inherited from
 * ProcServiceBase, which receives only the service name.
 */
using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Utility;

namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    /// <summary>
    /// WirelessCommunicationServiceプロセスクラスです。
    /// </summary>
    internal class ProcWCS : ProcServiceBase
    {
        #region constructor
        private static readonly string serviceName = "WirelessCommunicationService";
        /// <summary>
        /// Static initializers run in declaration order, so serviceName is already set when this
        /// instance passes it to the base constructor.
        /// </summary>
        private static ProcWCS _singleInstance = new ProcWCS();
        /// <summary>
        /// コンストラクタです。
        /// </summary>
        private ProcWCS() : base(serviceName)
        {
        }
        internal static ProcWCS GetInstance()
        {
            return _singleInstance;
        }
        #endregion constructor
    }
}
