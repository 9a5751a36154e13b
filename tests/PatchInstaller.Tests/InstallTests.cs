using System.IO;
using Xunit;

namespace PatchInstaller.Tests
{
    public class InstallTests
    {
        [Fact]
        public void SecondRunUninstallsWhatTheFirstInstalled()
        {
            using (Sandbox box = new Sandbox())
            {
                Assert.Equal(0, box.Run("/q"));
                Assert.Equal("DictationCore 6.2.0.1 (patched)\n", box.Read("odms/DictationCore.dll"));
                Assert.Equal("DictationCore 6.2.0.0\n", File.ReadAllText(Sandbox.InstalledRoot + "/OriginalFile/DictationCore.dll"));
                Assert.True(File.Exists(Sandbox.InstalledRoot + "/PatchInfo.xml"));

                Assert.Equal(0, box.Run("/q"));
                Assert.Equal("DictationCore 6.2.0.0\n", box.Read("odms/DictationCore.dll"));
                Assert.False(Directory.Exists(Sandbox.InstalledRoot));
            }
        }
    }
}
