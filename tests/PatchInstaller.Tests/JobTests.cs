using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace PatchInstaller.Tests
{
    /// <summary>
    /// Each job of the installer, run as a user runs it: the built exe in a patch folder, /q.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Paths given to Read and Write are relative to the sandbox root, and the odms folder is
        /// box.InstallDir, since files written there are reached through InstallDir.
        /// </summary>
        const string Dll = "odms/DictationCore.dll";
        /// <summary>
        /// A new sandbox holds Original in the DLL and a default patch that turns it into Patched,
        /// so tests that call no WritePatch expect exactly these two contents.
        /// </summary>
        const string Original = "DictationCore 6.2.0.0\n";
        const string Patched = "DictationCore 6.2.0.1 (patched)\n";
        const string Notification = "SOLLATRANotification_R5";
        /// <summary>
        /// Computed once for the class. Installed() with no argument is the same Official record
        /// folder that Installed("Official") names, and the trailing slash lets file names be
        /// appended directly.
        /// </summary>
        static readonly string Backup = Sandbox.Installed() + "/OriginalFile/";

        [Fact]
        public void SecondRunUninstallsWhatTheFirstInstalled()
        {
            using (Sandbox box = new Sandbox())
            {
                // The first run finds no record, so it installs: the DLL is patched, its old
                // content is kept under OriginalFile and PatchInfo.xml marks the install.
                Assert.Equal(0, box.Run("/q"));
                Assert.Equal(Patched, box.Read(Dll));
                Assert.Equal(Original, File.ReadAllText(Backup + "DictationCore.dll"));
                Assert.True(File.Exists(Sandbox.Installed() + "/PatchInfo.xml"));

                // The same patch run again finds the record and uninstalls, restoring the DLL and
                // deleting the whole record folder with its backups.
                Assert.Equal(0, box.Run("/q"));
                Assert.Equal(Original, box.Read(Dll));
                Assert.False(Directory.Exists(Sandbox.Installed()));
            }
        }

        /// <summary>
        /// Replace, Add, Remove, Overwrite and Restore on files of the install folder; the file that
        /// Restore brings back was saved by an earlier patch.
        /// </summary>
        static Sandbox FileCommandsPatch()
        {
            // The caller owns the returned sandbox and must dispose it.
            Sandbox box = new Sandbox();
            box.Write("odms/Old.dll", "old");
            box.Write("odms/Config.ini", "config 1");
            // Saved.dll holds "now" so the test can tell that Restore replaced it with the
            // backup's "saved".
            box.Write("odms/Saved.dll", "now");
            box.Write("patch/New.dll", "new");
            box.Write("patch/Config.ini", "config 2");
            // The backup is placed before the run, as an earlier patch would have left it.
            Directory.CreateDirectory(Backup);
            File.WriteAllText(Backup + "Saved.dll", "saved");
            // Replace takes the default patch DLL, while Add and Overwrite take the files written
            // to patch just above.
            box.WritePatch(Sandbox.FilePatch("Replace", "DictationCore.dll") + Sandbox.FilePatch("Add", "New.dll") +
                Sandbox.FilePatch("Remove", "Old.dll") + Sandbox.FilePatch("Overwrite", "Config.ini") + Sandbox.FilePatch("Restore", "Saved.dll"));
            return box;
        }

        [Fact]
        public void InstallAppliesEveryFileCommandAndKeepsTheOriginals()
        {
            using (Sandbox box = FileCommandsPatch())
            {
                Assert.Equal(0, box.Run("/q"));
                Assert.Equal(Patched, box.Read(Dll));
                Assert.Equal("new", box.Read("odms/New.dll"));
                Assert.Null(box.Read("odms/Old.dll"));
                Assert.Equal("config 2", box.Read("odms/Config.ini"));
                Assert.Equal("saved", box.Read("odms/Saved.dll"));
                // The backup ends with exactly the three files whose old content a command
                // replaced or removed: Replace, Remove and Overwrite. Add had nothing to save, and
                // Saved.dll is gone from it once Restore has used it.
                Assert.Equal(new[] { "Config.ini", "DictationCore.dll", "Old.dll" }, Directory.GetFiles(Backup).Select(Path.GetFileName).OrderBy(f => f));
                Assert.Equal("old", File.ReadAllText(Backup + "Old.dll"));
                Assert.Equal("config 1", File.ReadAllText(Backup + "Config.ini"));
                Assert.True(File.Exists(Sandbox.Installed() + "/PatchInfo.xml"));
            }
        }

        [Fact]
        public void UninstallWithUPutsEveryFileBack()
        {
            using (Sandbox box = FileCommandsPatch())
            {
                Assert.Equal(0, box.Run("/q"));
                Assert.Equal(0, box.Run("/q /u"));
                Assert.Equal(Original, box.Read(Dll));
                Assert.Null(box.Read("odms/New.dll"));
                Assert.Equal("old", box.Read("odms/Old.dll"));
                Assert.Equal("config 1", box.Read("odms/Config.ini"));
                Assert.Equal("saved", box.Read("odms/Saved.dll"));
                Assert.False(Directory.Exists(Sandbox.Installed()));
            }
        }

        [Fact]
        public void RegistryValuesAreSetAndPutBackAndOatOnlyWithO()
        {
            using (Sandbox box = new Sandbox())
            {
                const string key = @"HKEY_LOCAL_MACHINE\SOFTWARE\MINOZA\Test";
                // Runs a C# snippet in the sandbox that sets the starting values 2, "old" and 0.
                box.CSharp("var k = @\"" + key + "\"; Microsoft.Win32.Registry.SetValue(k, \"Count\", 2); Microsoft.Win32.Registry.SetValue(k, \"Name\", \"old\"); Microsoft.Win32.Registry.SetValue(k, \"Oat\", 0);");
                box.WritePatch(Sandbox.RegistryPatch("CreateRegistry", "Count", "DWORD", "5") +
                    Sandbox.RegistryPatch("CreateRegistry", "Name", "STRING", "new") + Sandbox.RegistryPatch("ToEnableOAT", "Oat", "DWORD", "1"));
                // Prints the three values joined by spaces, so one string comparison checks all of
                // them.
                string values = "var k = @\"" + key + "\"; print(string.Join(\" \", new[] { \"Count\", \"Name\", \"Oat\" }.Select(n => Microsoft.Win32.Registry.GetValue(k, n, null))));";

                // The install writes Count and Name, but Oat stays 0 because ToEnableOAT takes
                // effect only with /o.
                Assert.Equal(0, box.Run("/q"));
                Assert.Equal("5 new 0", box.CSharp(values));
                // A key that cannot be written fails the uninstall, which keeps its backups for the next one.
                string keyDir = box.Root + "/registry/LocalMachine/software/minoza/test";
                Directory.Move(keyDir, keyDir + ".aside");
                File.WriteAllText(keyDir, "");
                // This run is the uninstall, and it fails, yet it still returns 0.
                Assert.Equal(0, box.Run("/q"));
                File.Delete(keyDir);
                Directory.Move(keyDir + ".aside", keyDir);
                // With the folder back, the record is still there, so this run uninstalls again
                // and restores 2 and "old".
                Assert.Equal(0, box.Run("/q"));
                Assert.Equal("2 old 0", box.CSharp(values));
                // Installed again, now with /o, so Oat becomes 1 as well.
                Assert.Equal(0, box.Run("/q /o"));
                Assert.Equal("5 new 1", box.CSharp(values));
            }
        }

        [Theory]
        [InlineData("not administrator")]
        [InlineData("target not installed")]
        [InlineData("target version")]
        [InlineData("newer revision installed")]
        [InlineData("/i when installed")]
        [InlineData("/u when not installed")]
        [InlineData("/i with /u")]
        [InlineData("module running")]
        [InlineData("older Outlook")]
        public void RefusalsLeaveTheFilesUntouched(string refusal)
        {
            using (Sandbox box = new Sandbox())
            {
                // args stays /q unless a case needs other switches, and user stays null unless a
                // case runs the installer as another account.
                string args = "/q", user = null;
                switch (refusal)
                {
                    case "not administrator":
                        // The run is made as the account nobody, which is not an administrator.
                        user = "nobody";
                        break;
                    case "target not installed":
                        // The patch targets SCP, which the sandbox does not have installed.
                        box.WritePatch(Sandbox.FilePatch("Replace", "DictationCore.dll"), targetApp: "SCP");
                        break;
                    case "target version":
                        box.WritePatch(Sandbox.FilePatch("Replace", "DictationCore.dll"), targetVersion: "6.2.0.1");
                        break;
                    case "newer revision installed":
                        // Revision 2 is installed first, then revision 1 is offered. The snapshot
                        // below is taken after that first run, so the older revision must leave
                        // the patched DLL as it is.
                        box.WritePatch(Sandbox.FilePatch("Replace", "DictationCore.dll"), revision: 2);
                        Assert.Equal(0, box.Run("/q"));
                        box.WritePatch(Sandbox.FilePatch("Replace", "DictationCore.dll"), revision: 1);
                        break;
                    case "/i when installed":
                        Assert.Equal(0, box.Run("/q"));
                        args = "/q /i";
                        break;
                    case "/u when not installed":
                        args = "/q /u";
                        break;
                    case "/i with /u":
                        args = "/q /i /u";
                        break;
                    case "module running":
                        // A copy of sleep under the module's name keeps a process of that name
                        // running for 60 seconds.
                        File.Copy("/bin/sleep", box.InstallDir + "/DictationModule");
                        box.Start(box.InstallDir + "/DictationModule", "60");
                        break;
                    case "older Outlook":
                        // The case combines this registry entry with /o.
                        box.CSharp(@"Microsoft.Win32.Registry.SetValue(@""HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Office\12.0\Outlook\InstallRoot"", ""Path"", ""C:\\"");");
                        args = "/q /o";
                        break;
                }
                // The state is recorded after each case's setup, so cases that ran an install
                // first are also checked for no change at all.
                string dll = box.Read(Dll);
                bool installed = File.Exists(Sandbox.Installed() + "/PatchInfo.xml");

                Assert.Equal(0, box.Run(args, user));
                Assert.Equal(dll, box.Read(Dll));
                Assert.Equal(installed, File.Exists(Sandbox.Installed() + "/PatchInfo.xml"));
            }
        }

        [Fact]
        public void SilentRunDoesNotCountAModuleThatExitsWithinTheWait()
        {
            using (Sandbox box = new Sandbox())
            {
                // This copy of sleep under the module's name exits after one second, within the
                // silent run's wait, so it must not stop the install.
                File.Copy("/bin/sleep", box.InstallDir + "/DictationModule");
                box.Start(box.InstallDir + "/DictationModule", "1");
                // Other programs start and end all the while, as on a busy machine.
                box.Start("sh", "-c \"while :; do /bin/true; done\"");
                Assert.Equal(0, box.Run("/q"));
                Assert.Equal(Patched, box.Read(Dll));
            }
        }

        /// <summary>
        /// Installed and Temporary revisions of this GUID against the Official revision run: only the
        /// last installs.
        /// </summary>
        [Theory]
        [InlineData(0, 1, 1, false)]
        [InlineData(0, 2, 1, false)]
        [InlineData(1, 2, 2, false)]
        [InlineData(1, 0, 2, true)]
        public void ExecModeFollowsTheInstalledAndTemporaryRevisions(int installed, int temporary, int revision, bool installs)
        {
            using (Sandbox box = new Sandbox())
            {
                // Only revisions above 0 are recorded. Each is written as a patch of its release
                // and its PatchInfo.xml is copied into that release's record folder, so the
                // installer sees it as installed although no file changed.
                foreach (var recorded in new[] { new { Release = "Official", Revision = installed }, new { Release = "Temporary", Revision = temporary } }.Where(r => r.Revision > 0))
                {
                    box.WritePatch(Sandbox.FilePatch("Replace", "DictationCore.dll"), recorded.Release, recorded.Revision);
                    Directory.CreateDirectory(Sandbox.Installed(recorded.Release));
                    File.Copy(box.PatchDir + "/PatchInfo.xml", Sandbox.Installed(recorded.Release) + "/PatchInfo.xml");
                }
                // The patch that runs is the Official one with the given revision. It is written
                // last so that it replaces whatever the loop left in the patch folder.
                box.WritePatch(Sandbox.FilePatch("Replace", "DictationCore.dll"), revision: revision);

                Assert.Equal(0, box.Run("/q"));
                Assert.Equal(installs ? Patched : Original, box.Read(Dll));
                string xml = Sandbox.Installed() + "/PatchInfo.xml";
                // Trace (1, 2, 2, false): nothing installs and the Official record still holds
                // revision 1. With (0, 1, 1, false) no record exists before or after, so
                // recordedRevision 0 expects no match. In (1, 0, 2, true) revision 2 installs and
                // the record holds 2. The rows show the offered revision must exceed both recorded
                // ones.
                int recordedRevision = installs ? revision : installed;
                Assert.Equal(recordedRevision > 0, File.Exists(xml) && File.ReadAllText(xml).Contains("<Revision>" + recordedRevision + "</Revision>"));
            }
        }

        [Fact]
        public void AFailedStepUndoesTheEarlierOnesAndRestartsTheCompanions()
        {
            using (Sandbox box = new Sandbox())
            {
                // Missing.dll is not in the patch folder, so the Add step fails after Replace has
                // already run.
                box.WritePatch(Sandbox.FilePatch("Replace", "DictationCore.dll") + Sandbox.FilePatch("Add", "Missing.dll"));
                box.Start(box.InstallDir + "/Notification.exe");
                Assert.True(Sandbox.WaitFor(() => box.Window(Notification) != null));
                // Window gives the value stored as pid, or null when the window is absent, so a
                // later comparison shows whether another instance took over.
                string pid = box.Window(Notification);

                // /l makes the run write the event log in which the failure message is looked for.
                Assert.Equal(0, box.Run("/q /l"));
                Assert.Equal(Original, box.Read(Dll));
                // The rollback removed the record and the backup folder as well as restoring the
                // DLL.
                Assert.False(File.Exists(Sandbox.Installed() + "/PatchInfo.xml") || Directory.Exists(Backup));
                Assert.Contains(Directory.GetFiles(box.EventLog, "*", SearchOption.AllDirectories), f => File.ReadAllText(f).Contains("command.Execute failed."));
                // The companion was closed for the run and started again, so a different process
                // now owns its window.
                Assert.True(Sandbox.WaitFor(() => box.Window(Notification) != null && box.Window(Notification) != pid));
                // Each service appears once in one order and once more in reverse order.
                Assert.Equal("Minoza DVR Service 1\nUA_Service 1\nUA_Service 4\nMinoza DVR Service 4\n", box.Read("state/services.log"));
            }
        }

        /// <summary>
        /// A Patch element that cannot be built, in this patch or in the Temporary build it replaces:
        /// no step runs, and the companions are started again.
        /// </summary>
        [Theory]
        [InlineData("Official")]
        [InlineData("Temporary")]
        public void ABrokenPatchElementRunsNoStepAndRestartsTheCompanions(string broken)
        {
            using (Sandbox box = new Sandbox())
            {
                string replace = Sandbox.FilePatch("Replace", "DictationCore.dll");
                // A Patch element with a target but no file name, so no step can be built from it.
                string noFileName = "<Patch Command=\"Replace\"><Target Path=\"[ODMS_INST_ROOT]\"/></Patch>";
                if (broken == "Temporary")
                {
                    // For the Temporary case a Temporary build is installed first. Its recorded
                    // PatchInfo.xml is then overwritten with one holding the broken element, so
                    // the Official run meets the broken element in the build it replaces.
                    InstallTemporary(box);
                    box.WritePatch(replace + noFileName, "Temporary");
                    File.Copy(box.PatchDir + "/PatchInfo.xml", Sandbox.Installed("Temporary") + "/PatchInfo.xml", true);
                    // The Official patch itself is valid and carries different content and a
                    // higher revision.
                    box.Write("patch/DictationCore.dll", "official");
                    box.WritePatch(replace, revision: 2);
                }
                else
                {
                    box.WritePatch(replace + noFileName);
                }
                // The state before the run is recorded, so both cases are checked for no change.
                string dll = box.Read(Dll);
                box.Start(box.InstallDir + "/Notification.exe");
                Assert.True(Sandbox.WaitFor(() => box.Window(Notification) != null));
                string pid = box.Window(Notification);

                Assert.Equal(0, box.Run("/q"));
                // Neither the DLL nor the Official record changed, whichever patch held the broken
                // element.
                Assert.Equal(dll, box.Read(Dll));
                Assert.False(File.Exists(Sandbox.Installed() + "/PatchInfo.xml"));
                Assert.True(Sandbox.WaitFor(() => box.Window(Notification) != null && box.Window(Notification) != pid));
            }
        }

        [Fact]
        public void OfficialPatchUninstallsTheTemporaryBuildFirst()
        {
            using (Sandbox box = new Sandbox())
            {
                InstallTemporary(box);
                box.Write("patch/DictationCore.dll", "official");
                box.WritePatch(Sandbox.FilePatch("Replace", "DictationCore.dll"), revision: 2);

                Assert.Equal(0, box.Run("/q"));
                Assert.Equal("official", box.Read(Dll));
                Assert.False(Directory.Exists(Sandbox.Installed("Temporary")));
                // The backup holds Original rather than "temporary": the Temporary build was
                // uninstalled first, restoring the DLL, and only then did the Official install
                // back it up.
                Assert.Equal(Original, File.ReadAllText(Backup + "DictationCore.dll"));
            }
        }

        [Fact]
        public void AFailedOfficialInstallRollsBackTheTemporaryUninstallToo()
        {
            using (Sandbox box = new Sandbox())
            {
                InstallTemporary(box);
                // Revision 2 makes the run uninstall the Temporary build first, and then the Add
                // of Missing.dll fails.
                box.WritePatch(Sandbox.FilePatch("Replace", "DictationCore.dll") + Sandbox.FilePatch("Add", "Missing.dll"), revision: 2);

                Assert.Equal(0, box.Run("/q"));
                // The rollback reaches back through the Temporary uninstall, so its content,
                // record and backup are all in place again and no Official record is left.
                Assert.Equal("temporary", box.Read(Dll));
                Assert.True(File.Exists(Sandbox.Installed("Temporary") + "/PatchInfo.xml"));
                Assert.Equal(Original, File.ReadAllText(Sandbox.Installed("Temporary") + "/OriginalFile/DictationCore.dll"));
                Assert.False(File.Exists(Sandbox.Installed() + "/PatchInfo.xml") || Directory.Exists(Backup));
            }
        }

        static void InstallTemporary(Sandbox box)
        {
            // The Temporary patch ships "temporary" as its DLL content, so later asserts can tell
            // its files from the Official ones.
            box.Write("patch/DictationCore.dll", "temporary");
            box.WritePatch(Sandbox.FilePatch("Replace", "DictationCore.dll"), "Temporary");
            Assert.Equal(0, box.Run("/q"));
            Assert.Equal("temporary", box.Read(Dll));
        }

        [Fact]
        public void OnlyWithLTheRunWritesTheEventLog()
        {
            using (Sandbox box = new Sandbox())
            {
                Assert.Equal(0, box.Run("/q"));
                // Without /l the event log folder is not created at all.
                Assert.False(Directory.Exists(box.EventLog));
                Assert.Equal(0, box.Run("/q /l"));
                Assert.Contains(Directory.GetFiles(box.EventLog, "*", SearchOption.AllDirectories), f => File.ReadAllText(f).Contains("command.Execute succeeded."));
            }
        }

        [Fact]
        public void DOrTStartsItsModuleAfterSuccessAndBothStartNeither()
        {
            using (Sandbox box = new Sandbox())
            {
                foreach (string module in new[] { "DictationModule.exe", "TranscriptionModule.exe" })
                {
                    // Each module is a shell script that appends its own file name to started.log
                    // in the folder named by PATCH_STANDIN_STATE, so the log shows which modules
                    // started and in what order.
                    box.Write("odms/" + module, "#!/bin/sh\nbasename \"$0\" >> \"$PATCH_STANDIN_STATE/started.log\"\n");
                    box.Exec("chmod", "+x " + box.InstallDir + "/" + module);
                }
                // The runs alternate between install and uninstall. /d starts the dictation module
                // after the first run, and /t starts the transcription module after the second.
                Assert.Equal(0, box.Run("/q /d"));
                Assert.True(Sandbox.WaitFor(() => box.Read("state/started.log") == "DictationModule.exe\n"));
                Assert.Equal(0, box.Run("/q /t"));
                Assert.True(Sandbox.WaitFor(() => box.Read("state/started.log") == "DictationModule.exe\nTranscriptionModule.exe\n"));
                // The third run installs with both switches. The pause gives a module time to
                // start if one were started, and the log must be unchanged.
                Assert.Equal(0, box.Run("/q /d /t"));
                Thread.Sleep(1000);
                Assert.Equal(Patched, box.Read(Dll));
                Assert.Equal("DictationModule.exe\nTranscriptionModule.exe\n", box.Read("state/started.log"));
            }
        }

        [Theory]
        [InlineData("ODMS Update (ODMS-6.2.2-0005)", true)]
        [InlineData("ODMS Update (ODMS-6.2.1-0005)", false)]
        public void UninstallWithNStartsOnlyAValidPatchPackage(string title, bool started)
        {
            using (Sandbox box = new Sandbox())
            {
                Assert.Equal(0, box.Run("/q"));
                box.MakePackage(Sandbox.PatchRoot + "/ODMS/6.2.0.0/R6200Patch0005.EXE", title);
                // After the uninstall, a valid package is started with /c:PatchInstaller /q /i and
                // the /t passed to this run.
                Assert.Equal(0, box.Run("/q /u /n0005 /t"));
                Assert.Equal(Original, box.Read(Dll));
                if (started)
                {
                    Assert.True(Sandbox.WaitFor(() => box.Read("state/started.log") != null));
                    Assert.Contains("/c:PatchInstaller /q /i /t", box.Read("state/started.log"));
                }
                else
                {
                    // 6.2.1 is below 6.2.2, so nothing starts, and the pause leaves time in which
                    // a start would have shown.
                    Thread.Sleep(1000);
                    Assert.Null(box.Read("state/started.log"));
                }
            }
        }

        [Fact]
        public void OpenCompanionsAndRunningServicesAreClosedAndStartedAgain()
        {
            using (Sandbox box = new Sandbox())
            {
                // The DVR service's state is set beforehand, and with it the run stops and starts
                // only UA_Service.
                box.Write("state/services/Minoza DVR Service", "1\n");
                box.Start(box.InstallDir + "/Notification.exe");
                Assert.True(Sandbox.WaitFor(() => box.Window(Notification) != null));
                string pid = box.Window(Notification);

                Assert.Equal(0, box.Run("/q"));
                Assert.Equal(Patched, box.Read(Dll));
                Assert.True(Sandbox.WaitFor(() => box.Window(Notification) != null && box.Window(Notification) != pid));
                // The run posts exactly one message, and only to the Notification window.
                Assert.Equal(Notification + " 1041\n", box.Read("state/messages.log"));
                // The update manager was not started by the run.
                Assert.Null(box.Window("SOLLATRAUpdateManager_R5"));
                Assert.Equal("UA_Service 1\nUA_Service 4\n", box.Read("state/services.log"));
            }
        }

        [Fact]
        public void OacClientOfAnOdmsR7TargetIsClosedAndStartedAgain()
        {
            using (Sandbox box = new Sandbox())
            {
                // The ODMSR7 target and SCPClient are both recorded at the sandbox's install
                // folder, so the client in that folder belongs to the target.
                box.CSharp("Microsoft.Win32.Registry.SetValue(@\"HKEY_LOCAL_MACHINE\\SOFTWARE\\MINOZA\\ODMSR7\\Dictation Module\\Install\", \"Path\", \"" + box.InstallDir + "\");" +
                    "Microsoft.Win32.Registry.SetValue(@\"HKEY_LOCAL_MACHINE\\SOFTWARE\\MINOZA\\ODMSR7\\Dictation Module\\Install\", \"Version\", \"7.0.0.0\");" +
                    "Microsoft.Win32.Registry.SetValue(@\"HKEY_LOCAL_MACHINE\\SOFTWARE\\MINOZA\\SCPClient\\Install\", \"Path\", \"" + box.InstallDir + "\");");
                File.Copy(box.InstallDir + "/Notification.exe", box.InstallDir + "/SCPClient.exe");
                // [ODMSR7_INST_ROOT] resolves to that install folder through the ODMSR7 registry
                // Path.
                box.WritePatch(Sandbox.FilePatch("Replace", "DictationCore.dll", "[ODMSR7_INST_ROOT]"), targetApp: "ODMSR7", targetVersion: "7.0.0.0");
                box.Start(box.InstallDir + "/SCPClient.exe");
                Assert.True(Sandbox.WaitFor(() => box.Window("OACCLIENT_WINDOW") != null));
                string pid = box.Window("OACCLIENT_WINDOW");

                Assert.Equal(0, box.Run("/q"));
                Assert.Equal(Patched, box.Read(Dll));
                Assert.True(Sandbox.WaitFor(() => box.Window("OACCLIENT_WINDOW") != null && box.Window("OACCLIENT_WINDOW") != pid));
                // The client window gets one message and is then found again under a new owner.
                Assert.Equal("OACCLIENT_WINDOW 34560\n", box.Read("state/messages.log"));
            }
        }

        [Fact]
        public void WcsOfAnAudioSdkTargetIsStoppedAndStartedAgain()
        {
            using (Sandbox box = new Sandbox())
            {
                box.CSharp("Microsoft.Win32.Registry.SetValue(@\"HKEY_LOCAL_MACHINE\\SOFTWARE\\MINOZA\\AudioSDK\\Install\", \"Path\", \"" + box.InstallDir + "\");" +
                    "Microsoft.Win32.Registry.SetValue(@\"HKEY_LOCAL_MACHINE\\SOFTWARE\\MINOZA\\AudioSDK\\Install\", \"Version\", \"1.0.0.0\");");
                // WirelessCommunicationService starts in state 4, and the log shows it taken to 1
                // and back to 4.
                box.Write("state/services/WirelessCommunicationService", "4\n");
                box.WritePatch(Sandbox.FilePatch("Replace", "DictationCore.dll", "[SHARED_AUDIOSDK_INST_ROOT]"), targetApp: "AUDIOSDK", targetVersion: "1.0.0.0");

                Assert.Equal(0, box.Run("/q"));
                Assert.Equal(Patched, box.Read(Dll));
                Assert.Equal("WirelessCommunicationService 1\nWirelessCommunicationService 4\n", box.Read("state/services.log"));
            }
        }

        [Fact]
        public void ReplaceComReregistersAndAFailedRegistrationRollsBack()
        {
            using (Sandbox box = new Sandbox())
            {
                string target = box.InstallDir + "/DictationCore.dll";
                // Both contents begin with MZ, the PE signature, and the content used later lacks
                // it.
                box.Write(Dll, "MZ original");
                box.Write("patch/DictationCore.dll", "MZ patched");
                box.WritePatch(Sandbox.FilePatch("ReplaceCOM", "DictationCore.dll"));

                Assert.Equal(0, box.Run("/q"));
                Assert.Equal("MZ patched", box.Read(Dll));
                // ReplaceCOM unregisters the old file, replaces it and registers the new one at
                // the same path.
                Assert.Equal("unregister " + target + "\nregister " + target + "\n", box.Read("state/com/calls.log"));
                Assert.Equal(0, box.Run("/q"));
                Assert.Equal("MZ original", box.Read(Dll));
                // After the uninstall the target is registered once again, now with the original
                // content.
                Assert.Equal(target + "\n", box.Read("state/com/registered"));

                // The new content lacks the MZ signature, and the calls log is cleared so only
                // this run's calls are seen.
                box.Write("patch/DictationCore.dll", "no PE image");
                File.Delete(box.State + "/com/calls.log");
                Assert.Equal(0, box.Run("/q"));
                Assert.Equal("MZ original", box.Read(Dll));
                // The same unregister and register pair is logged, and after the failure the
                // original content is back with no record left.
                Assert.Equal("unregister " + target + "\nregister " + target + "\n", box.Read("state/com/calls.log"));
                Assert.False(File.Exists(Sandbox.Installed() + "/PatchInfo.xml") || Directory.Exists(Backup));
            }
        }
    }
}
