using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

// Every run shares /usr/share/Minoza (Mono's CommonApplicationData), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PatchInstaller.Tests
{
    /// <summary>
    /// A patch folder holding the built PatchInstaller.exe and a copy of stubs/example, a stand-in
    /// install of its target made by stubs/setup-target.sh, and a registry and stand-in state of its
    /// own. Runs the installer as a user does, from the patch folder.
    /// </summary>
    class Sandbox : IDisposable
    {
        internal static readonly string Repo = FindRepo();
        internal const string PatchRoot = "/usr/share/Minoza/Patch";
        internal const string Guid = "7C1F3E52-4B8A-4D2B-9E61-3A0D5C2F8B10";
        internal const string OdmsKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\MINOZA\ODMSR6\Dictation Module";

        internal readonly string Root = Path.Combine(Path.GetTempPath(), "patchtest-" + System.Guid.NewGuid().ToString("N"));
        internal string PatchDir { get { return Path.Combine(Root, "patch"); } }
        internal string InstallDir { get { return Path.Combine(Root, "odms"); } }
        internal string State { get { return Path.Combine(Root, "state"); } }
        internal string EventLog { get { return Path.Combine(Root, "eventlog"); } }

        private readonly List<Process> _started = new List<Process>();

        internal Sandbox(bool installTarget = true)
        {
            if (Directory.Exists(PatchRoot))
            {
                Directory.Delete(PatchRoot, true);
            }
            Directory.CreateDirectory(PatchDir);
            Directory.CreateDirectory(State);
            foreach (string file in Directory.GetFiles(Path.Combine(Repo, "stubs", "example")))
            {
                File.Copy(file, Path.Combine(PatchDir, Path.GetFileName(file)), true);
            }
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PatchInstaller.exe"), Path.Combine(PatchDir, "PatchInstaller.exe"), true);
            if (installTarget)
            {
                Assert.Equal(0, Exec("bash", "-c '\"$0\" \"$1\" >/dev/null' " + Quote(Path.Combine(Repo, "stubs", "setup-target.sh")) + " " + Quote(InstallDir)));
            }
        }

        /// <summary>
        /// The folder where the installed PatchInfo.xml and the backups of this patch go.
        /// </summary>
        internal static string Installed(string release = "Official", string app = "ODMS", string version = "6.2.0.0")
        {
            return string.Join("/", PatchRoot, app, version, release, Guid);
        }

        /// <summary>
        /// Writes the patch folder's PatchInfo.xml with these Patch elements.
        /// </summary>
        internal void WritePatch(string patches, string release = "Official", int revision = 1, string targetApp = "ODMS", string targetVersion = "6.2.0.0")
        {
            Write("patch/PatchInfo.xml", "<SOLLATRAPatch><PatchInfo><Title>Test</Title><GUID>" + Guid +
                "</GUID><Release>" + release + "</Release><Revision>" + revision + "</Revision><Version>1.0.0." + revision +
                "</Version><Target><TargetApp>" + targetApp + "</TargetApp><Version>" + targetVersion +
                "</Version><CompareOperation>GREATER_OR_EQUAL</CompareOperation></Target></PatchInfo><PatchList>" +
                patches + "</PatchList></SOLLATRAPatch>");
        }

        /// <summary>
        /// A Patch element on a file of the target's install folder; Source and Backup default.
        /// </summary>
        internal static string FilePatch(string command, string fileName, string root = "[ODMS_INST_ROOT]")
        {
            return "<Patch Command=\"" + command + "\"><Target Path=\"" + root + "\" FileName=\"" + fileName + "\"/></Patch>";
        }

        internal static string RegistryPatch(string command, string valueName, string kind, string value)
        {
            return "<Patch Command=\"" + command + "\"><Key>HKEY_LOCAL_MACHINE</Key><SubKey>SOFTWARE\\MINOZA\\Test</SubKey><ValueName>" +
                valueName + "</ValueName><ValueKind>" + kind + "</ValueKind><Value>" + value +
                "</Value><Backup Path=\"[PATCH_BACKUP_ROOT]\" FileName=\"" + valueName + ".txt\"/></Patch>";
        }

        /// <summary>
        /// Runs the installer from the patch folder and returns its exit code.
        /// </summary>
        internal int Run(string args, string user = null)
        {
            string exe = Quote(Path.Combine(PatchDir, "PatchInstaller.exe")) + " " + args;
            if (user != null)
            {
                return Exec("setpriv", "--reuid=" + user + " --regid=nogroup --clear-groups mono " + exe);
            }
            return Exec("mono", exe);
        }

        internal int Exec(string file, string args)
        {
            using (Process proc = Process.Start(Info(file, args)))
            {
                Assert.True(proc.WaitForExit(120000), file + " " + args + " did not end");
                return proc.ExitCode;
            }
        }

        /// <summary>
        /// Starts a program that runs beside the installer; it is ended with the sandbox.
        /// </summary>
        internal void Start(string file, string args = "")
        {
            _started.Add(Process.Start(Info(file, args)));
        }

        /// <summary>
        /// Runs C# through Mono's csharp in this sandbox's registry, and returns what it printed.
        /// </summary>
        internal string CSharp(string code)
        {
            string script = Path.Combine(Root, "script.cs");
            // Mono's registry saves through a new Timer on each written key; were csharp to exit while the
            // timer thread still sorts its list, Mono would abort it there and the process would crash.
            File.WriteAllText(script, code + " System.Threading.Thread.Sleep(200);");
            ProcessStartInfo info = Info("csharp", Quote(script));
            info.RedirectStandardOutput = true;
            using (Process proc = Process.Start(info))
            {
                string output = proc.StandardOutput.ReadToEnd();
                proc.WaitForExit();
                Assert.Equal(0, proc.ExitCode);
                return output.Trim();
            }
        }

        internal void SetRegistry(string key, string name, string value)
        {
            CSharp("Microsoft.Win32.Registry.SetValue(@\"" + key + "\", \"" + name + "\", " + value + ");");
        }

        internal string GetRegistry(string key, string name)
        {
            return CSharp("print(Microsoft.Win32.Registry.GetValue(@\"" + key + "\", \"" + name + "\", \"none\"));");
        }

        private ProcessStartInfo Info(string file, string args)
        {
            ProcessStartInfo info = new ProcessStartInfo(file, args);
            info.UseShellExecute = false;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(Root, "registry");
            info.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + EventLog;
            info.EnvironmentVariables["PATCH_STANDIN_STATE"] = State;
            return info;
        }

        internal string Read(string relativePath)
        {
            string path = Path.Combine(Root, relativePath);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        internal void Write(string relativePath, string content)
        {
            string path = Path.Combine(Root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
        }

        /// <summary>
        /// The pid of the stand-in window of that name, or null when it is not open.
        /// </summary>
        internal string Window(string name)
        {
            string pid = Read("state/windows/" + name);
            return (pid != null && Directory.Exists("/proc/" + pid.Trim())) ? pid.Trim() : null;
        }

        internal static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            return condition();
        }

        /// <summary>
        /// Compiles a patch package: an exe with a TITLE resource (RCDATA) that notes its command
        /// line in state/started.log when it runs.
        /// </summary>
        internal void MakePackage(string path, string title)
        {
            string res = Path.Combine(Root, "title.res");
            byte[] data = Encoding.ASCII.GetBytes(title + "\0");
            using (BinaryWriter w = new BinaryWriter(File.Create(res)))
            {
                // the empty entry every .res file starts with, then TITLE under type 10 (RT_RCDATA)
                w.Write(new byte[] { 0, 0, 0, 0, 32, 0, 0, 0, 0xFF, 0xFF, 0, 0, 0xFF, 0xFF, 0, 0 });
                w.Write(new byte[16]);
                w.Write(data.Length);
                w.Write(40);
                w.Write(new byte[] { 0xFF, 0xFF, 10, 0 });
                w.Write(Encoding.Unicode.GetBytes("TITLE\0"));
                w.Write(new byte[16]);
                w.Write(data);
                w.Write(new byte[(4 - data.Length % 4) % 4]);
            }
            Write("package.cs", "class P { static void Main() { System.IO.File.AppendAllText(System.Environment.GetEnvironmentVariable(\"PATCH_STANDIN_STATE\") + \"/started.log\", System.Environment.CommandLine + \"\\n\"); } }");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            Assert.Equal(0, Exec("mcs", "-win32res:" + Quote(res) + " -out:" + Quote(path) + " " + Quote(Path.Combine(Root, "package.cs"))));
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

        /// <summary>
        /// Ends what was started, and the stand-in windows the installer started again.
        /// </summary>
        public void Dispose()
        {
            foreach (Process proc in _started.Where(p => !p.HasExited))
            {
                proc.Kill();
            }
            string windows = Path.Combine(State, "windows");
            foreach (string file in Directory.Exists(windows) ? Directory.GetFiles(windows) : new string[0])
            {
                if (!file.EndsWith(".msg") && Window(Path.GetFileName(file)) != null)
                {
                    Process.GetProcessById(int.Parse(Window(Path.GetFileName(file)))).Kill();
                }
            }
            Directory.Delete(Root, true);
            if (Directory.Exists(PatchRoot))
            {
                Directory.Delete(PatchRoot, true);
            }
        }
    }
}
