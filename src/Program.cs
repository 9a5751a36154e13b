using System;

using Minoza.SOLLATRA.PatchInstaller.GUI;
using Minoza.SOLLATRA.PatchInstaller.Options;

namespace Minoza.SOLLATRA.PatchInstaller
{
    /// <summary>
    /// パッチインストーラのエントリポイントです。
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Parses the command line, then builds the installer from the PatchInfo.xml beside the
        /// executable and runs it; a failure to build it is shown to the user.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            PatchOptions options = PatchOptions.Parse(args);
            PatchInstallerMain main;
            try
            {
                main = new PatchInstallerMain(options);
            }
            catch (Exception ex)
            {
                PatchGUI.DispException(ex);
                return;
            }
            main.Execute();
        }
    }
}
