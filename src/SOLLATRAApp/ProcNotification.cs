/*
 * Controls the notification process through its window. Its presence is judged by a window with a
 * fixed name, and exit is requested by sending a fixed message to that window. Startup launches
 * the executable from the ODMS TM install folder. One shared instance exists.
 */
namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    /// <summary>
    /// Notification
    /// </summary>
    class ProcNotification : IProcessHandler
    {
        private static ProcNotification _singleInstance = new ProcNotification();
        private WindowAppHandler appHandler = new WindowAppHandler();
        private static readonly string windowName = "SOLLATRANotification_R5";
        /// <summary>
        /// Message ID passed to the window handler's AutoExit.
        /// </summary>
        private static readonly uint closeMsg = 0x411;
        private static readonly string execName = "Notification.exe";

        private ProcNotification() { }

        internal static ProcNotification GetInstance()
        {
            return ProcNotification._singleInstance;
        }

        public bool ExistsProcess()
        {
            return this.appHandler.ExistsWindow(ProcNotification.windowName);
        }

        public bool AutoExit()
        {
            return this.appHandler.AutoExit(ProcNotification.windowName, ProcNotification.closeMsg);
        }

        public bool AutoStartup()
        {
            IDSSApp app = AppBuilder.GetAppInfo(Common.SOLLATRAAppType.ODMS_TM);
            // The location depends only on the TM install path, whichever product asks for the
            // restart.
            string path = System.IO.Path.Combine(app.GetInstalledPath(), ProcNotification.execName);
            return this.appHandler.AutoStartup(path, null);
        }
    }
}
