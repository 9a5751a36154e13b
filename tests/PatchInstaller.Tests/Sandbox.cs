using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// Every run shares /usr/share/Minoza (Mono's CommonApplicationData), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PatchInstaller.Tests
{
    /// <summary>
    /// A patch folder holding the built PatchInstaller.exe and a copy of stubs/example, a stand-in
    /// install of its target made by stubs/setup-target.sh, and a registry of its own.
    /// </summary>
    class Sandbox : IDisposable
    {
        internal static readonly string Repo = FindRepo();
        internal const string PatchRoot = "/usr/share/Minoza/Patch";
        internal const string Guid = "7C1F3E52-4B8A-4D2B-9E61-3A0D5C2F8B10";
        internal static readonly string InstalledRoot = PatchRoot + "/ODMS/6.2.0.0/Official/" + Guid;

        internal readonly string Root = Path.Combine(Path.GetTempPath(), "patchtest-" + System.Guid.NewGuid().ToString("N"));
        internal string PatchDir { get { return Path.Combine(Root, "patch"); } }
        internal string InstallDir { get { return Path.Combine(Root, "odms"); } }
        internal string RegistryDir { get { return Path.Combine(Root, "registry"); } }

        internal Sandbox()
        {
            if (Directory.Exists(PatchRoot))
            {
                Directory.Delete(PatchRoot, true);
            }
            Directory.CreateDirectory(PatchDir);
            foreach (string file in Directory.GetFiles(Path.Combine(Repo, "stubs", "example")))
            {
                File.Copy(file, Path.Combine(PatchDir, Path.GetFileName(file)), true);
            }
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PatchInstaller.exe"), Path.Combine(PatchDir, "PatchInstaller.exe"), true);
            Assert.Equal(0, Exec("bash", Quote(Path.Combine(Repo, "stubs", "setup-target.sh")) + " " + Quote(InstallDir)));
        }

        /// <summary>
        /// Runs the installer as a user does from the patch folder, and returns its exit code.
        /// </summary>
        internal int Run(string args)
        {
            return Exec("mono", Quote(Path.Combine(PatchDir, "PatchInstaller.exe")) + " " + args);
        }

        internal int Exec(string file, string args)
        {
            ProcessStartInfo info = new ProcessStartInfo(file, args);
            info.UseShellExecute = false;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = RegistryDir;
            using (Process proc = Process.Start(info))
            {
                Assert.True(proc.WaitForExit(120000), file + " " + args + " did not end");
                return proc.ExitCode;
            }
        }

        internal string Read(string relativePath)
        {
            return File.ReadAllText(Path.Combine(Root, relativePath));
        }

        internal static string Quote(string s)
        {
            return "\"" + s + "\"";
        }

        private static string FindRepo()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "setup-target.sh")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            }
            return dir;
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
            if (Directory.Exists(PatchRoot))
            {
                Directory.Delete(PatchRoot, true);
            }
        }
    }
}
