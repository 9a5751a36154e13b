/*
 * Single shared handler for the WcsSettings process that gives its display name and reports
 * whether it is running. AutoExit and AutoStartup return true without closing or starting
 * anything, so the handler only detects the process.
 */
using System.Diagnostics;



namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    class ProcWcsSettings : IProcessHandler, IProcessInfo
    {
        private static ProcWcsSettings _singleInstance = new ProcWcsSettings();
        
        private ProcWcsSettings()    // 処理外見上防止
        {
        }

        internal static ProcWcsSettings GetInstance()
        {
            return _singleInstance;
        }

        public string ProcessDispName
        {
            get { return "WcsSettings"; }
        }

        public bool ExistsProcess()
        {
            string procName = @"WcsSettings";
            Process[] proc = Process.GetProcessesByName(procName);

            foreach (Process p in proc)
            {
                // Any one process with exactly this name is enough for true.
                if (p.ProcessName == procName)
                {
                    return true;
                }
            }

            return false;
        }


        public bool AutoExit()
        {
            return true;
        }


        public bool AutoStartup()
        {
            return true;
        }
    }
}
