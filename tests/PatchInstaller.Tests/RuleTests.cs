/*
 * Calls installer classes directly inside the test runner: VersionComparer, PatchOptions.Parse,
 * ExecutableList and CommandBase driven by fake steps and conditions, the file copy and delete
 * tasks, the companion handler's AutoExit, ExpandPath and the package title check. Some tests
 * change state that other code also reads, namely the registry, the static
 * PatchInfoData.MainPatchInfoData and the PATCH_STANDIN_STATE variable. The variable is put back
 * in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml;
using Microsoft.Win32;
using Minoza.SOLLATRA.PatchInstaller.Command;
using Minoza.SOLLATRA.PatchInstaller.Command.Conditions;
using Minoza.SOLLATRA.PatchInstaller.Command.Task;
using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Data;
using Minoza.SOLLATRA.PatchInstaller.Options;
using Minoza.SOLLATRA.PatchInstaller.Parser;
using Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp;
using Minoza.SOLLATRA.PatchInstaller.Utility;
using Xunit;

namespace PatchInstaller.Tests
{
    /// <summary>
    /// The rules the jobs rest on, called inside the runner (its registry is test.sh's own).
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// What each CompareOperation answers for an installed version below, equal to and above the
        /// patch's.
        /// </summary>
        [Theory]
        [InlineData((int)CompareOperation.EQUAL, false, true, false)]
        [InlineData((int)CompareOperation.NOT_EQUAL, true, false, true)]
        [InlineData((int)CompareOperation.GREATER, false, false, true)]
        [InlineData((int)CompareOperation.GREATER_OR_EQUAL, false, true, true)]
        [InlineData((int)CompareOperation.LESS, true, false, false)]
        [InlineData((int)CompareOperation.LESS_OR_EQUAL, true, true, false)]
        [InlineData((int)CompareOperation.ANY, true, true, true)]
        public void VersionComparerAppliesEachOperation(int operation, bool below, bool equal, bool above)
        {
            Version expected = new Version(6, 2, 0, 0);
            Assert.Equal(below, VersionComparer.Compare(new Version(6, 1, 9, 9), (CompareOperation)operation, expected));
            Assert.Equal(equal, VersionComparer.Compare(new Version(6, 2, 0, 0), (CompareOperation)operation, expected));
            Assert.Equal(above, VersionComparer.Compare(new Version(6, 2, 0, 1), (CompareOperation)operation, expected));
        }

        [Fact]
        public void ParseReadsEachOptionWithEitherPrefixInAnyCase()
        {
            // Mixes upper and lower case, the / and - prefixes, -/U, and d with no prefix at all.
            // /x is unknown and sets nothing asserted here.
            PatchOptions options = PatchOptions.Parse(new[] { "/Q", "-i", "-/U", "d", "/t", "/L", "/o", "/n0042", "/test", "/x" });
            Assert.True(options.Silent && options.SpecifiedInstall && options.SpecifiedUninstall && options.ExecuteDM &&
                options.ExecuteTM && options.OutputLog && options.OATMode && options.TestMode);
            // /n0042 gives 42.
            Assert.Equal(42, options.PatchNumber);

            // /n42 and /nABCD both leave PatchNumber at 0, and /qq is not read as /q.
            PatchOptions none = PatchOptions.Parse(new[] { "/n42", "/nABCD", "/qq" });
            Assert.Equal(0, none.PatchNumber);
            Assert.False(none.Silent);
        }

        /// <summary>
        /// Logs every call into the shared list, and Succeeds decides only what Execute returns.
        /// </summary>
        class Step : ICommand
        {
            internal readonly List<string> Log;
            internal readonly string Name;
            internal bool Succeeds = true;

            internal Step(List<string> log, string name)
            {
                Log = log;
                Name = name;
            }

            public bool Execute() { Log.Add("execute " + Name); return Succeeds; }
            public bool Commit() { Log.Add("commit " + Name); return true; }
            public bool Rollback() { Log.Add("rollback " + Name); return true; }
        }

        [Fact]
        public void ExecutableListStopsAtTheFirstFailureAndRollsBackInReverse()
        {
            List<string> log = new List<string>();
            ExecutableList list = new ExecutableList();
            list.Add(new Step(log, "a"));
            list.Add(new Step(log, "b") { Succeeds = false });
            list.Add(new Step(log, "c"));

            // b fails, so c never runs. The rollback then starts at b, the failed step itself, and
            // goes back to a.
            Assert.False(list.Execute());
            Assert.True(list.Rollback());
            Assert.Equal(new[] { "execute a", "execute b", "rollback b", "rollback a" }, log);
        }

        class Condition : ICondition
        {
            internal bool Value;
            public bool Check() { return Value; }
        }

        /// <summary>
        /// Sets CommandBase's protected fields directly, so the test chooses both conditions and
        /// the single step.
        /// </summary>
        class Probe : CommandBase
        {
            internal Probe(bool essential, bool precondition, ICommand step)
            {
                _essentialCondition = new Condition { Value = essential };
                _precondition = new Condition { Value = precondition };
                _command.Add(step);
            }
        }

        /// <summary>
        /// A failed essential condition fails the command; a failed precondition skips it and
        /// succeeds.
        /// </summary>
        [Fact]
        public void EssentialConditionFailsTheCommandAndPreconditionSkipsIt()
        {
            List<string> log = new List<string>();
            // Trace: a false essential condition returns false and a false precondition returns
            // true. Neither reaches the step, so the log stays empty. With both true the step
            // runs, and its result becomes the command's result.
            Assert.False(new Probe(false, true, new Step(log, "essential")).Execute());
            Assert.True(new Probe(true, false, new Step(log, "precondition")).Execute());
            Assert.Empty(log);
            Assert.False(new Probe(true, true, new Step(log, "failing") { Succeeds = false }).Execute());
            Assert.True(new Probe(true, true, new Step(log, "working")).Execute());
            Assert.Equal(new[] { "execute failing", "execute working" }, log);
        }

        /// <summary>
        /// The copy and delete tasks undo what they did; a target the copy could not back up is not
        /// overwritten.
        /// </summary>
        [Fact]
        public void CopyAndDeleteTasksPutTheFilesBackOnRollback()
        {
            // A fresh folder, deleted in finally, keeps these files apart from other tests.
            string dir = Path.Combine(Path.GetTempPath(), "tasks-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                File.WriteAllText(Path.Combine(dir, "source"), "new");
                File.WriteAllText(Path.Combine(dir, "target"), "old");
                PatchFileInfo source = new PatchFileInfo(dir, "source");
                PatchFileInfo target = new PatchFileInfo(dir, "target");
                PatchFileInfo added = new PatchFileInfo(dir, "added");

                TaskCopyFile overwrite = new TaskCopyFile(source, target);
                TaskCopyFile add = new TaskCopyFile(source, added);
                TaskDeleteFile delete = new TaskDeleteFile(source);
                // A false condition makes this copy do nothing and still succeed.
                TaskCopyFile skipped = new TaskCopyFile(target, added, new Condition { Value = false });
                Assert.True(overwrite.Execute() && add.Execute() && delete.Execute() && skipped.Execute());
                Assert.Equal("new", File.ReadAllText(target.FullPath));
                Assert.False(source.Exists());

                // The rollback goes in reverse order. The skipped copy has nothing to undo, delete
                // brings source back, add removes added, and overwrite restores "old".
                Assert.True(skipped.Rollback() && delete.Rollback() && add.Rollback() && overwrite.Rollback());
                Assert.Equal("old", File.ReadAllText(target.FullPath));
                Assert.Equal("new", File.ReadAllText(source.FullPath));
                Assert.False(added.Exists());

                // A target that a program holds through every backup attempt (about 5 s) and lets go
                // after 7 s, while the copy still retries, is left as it was.
                TaskCopyFile held = new TaskCopyFile(source, target);
                // FileShare.None keeps every other opener out, and the timer disposes the stream
                // after 7 s.
                using (FileStream locked = new FileStream(target.FullPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                using (new Timer(state => locked.Dispose(), null, 7000, Timeout.Infinite))
                {
                    Assert.False(held.Execute());
                }
                // A rollback after the failed copy leaves the untouched target as it was.
                held.Rollback();
                Assert.Equal("old", File.ReadAllText(target.FullPath));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// A companion window that takes no message fails AutoExit, though UA_Service, the last of
        /// the ODMS handlers, has nothing to stop.
        /// </summary>
        [Fact]
        public void AutoExitFailsWhenAnEarlierProgramStaysOpen()
        {
            // The old value is saved so finally can put it back for later tests.
            string before = Environment.GetEnvironmentVariable("PATCH_STANDIN_STATE");
            string state = Path.Combine(Path.GetTempPath(), "standins-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(state, "windows"));
            // The window entry names this test's own process, which stays alive, so the
            // Notification window does not go away.
            File.WriteAllText(Path.Combine(state, "windows", "SOLLATRANotification_R5"), Process.GetCurrentProcess().Id + "\n");
            Environment.SetEnvironmentVariable("PATCH_STANDIN_STATE", state);
            try
            {
                Assert.False(new SOLLATRAAppHandler(SOLLATRAAppType.ODMS).AutoExit());
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATCH_STANDIN_STATE", before);
                Directory.Delete(state, true);
            }
        }

        [Fact]
        public void ExpandPathResolvesTheAppAndPatchTokens()
        {
            Registry.SetValue(Sandbox.OdmsKey + @"\Install", "Path", "/opt/odms");
            Registry.SetValue(Sandbox.OdmsKey + @"\Install", "Version", "6.2.0.0");
            XmlDocument doc = new XmlDocument();
            // The GUID is given in lower case and the release is Temporary, which decides the
            // backup root below.
            doc.LoadXml("<SOLLATRAPatch><PatchInfo><GUID>" + Sandbox.Guid.ToLower() + "</GUID><Release>Temporary</Release>" +
                "<Target><TargetApp>ODMS</TargetApp><Version>6.2.0.0</Version></Target></PatchInfo></SOLLATRAPatch>");
            // ExpandPath resolves the patch tokens from this static data, so it is set before the
            // expansions.
            PatchInfoData.MainPatchInfoData = new PatchInfoParser(doc).Parse();
            // Backslashes become slashes so the results can be compared as Unix paths.
            Func<string, string> expand = path => new ExpandPath(path).GetExpandPath().Replace('\\', '/');

            Assert.Equal("/opt/odms/bin/a.dll", expand(@"[ODMS_INST_ROOT]\bin\a.dll"));
            Assert.Equal(Sandbox.Installed("Temporary") + "/OriginalFile", expand("[PATCH_BACKUP_ROOT]"));
            Assert.Equal(Sandbox.Installed("Official"), expand("[PATCH_OFFI_XML_ROOT]"));
            // A token it does not resolve is left in place.
            Assert.Equal(@"[DCT_INST_ROOT]/a.dll", expand(@"[DCT_INST_ROOT]\a.dll"));
        }

        /// <summary>
        /// The bracketed part of the package's TITLE must name ODMS 6.2.2 or later and the number
        /// asked for.
        /// </summary>
        [Theory]
        [InlineData("Update (ODMS-6.2.2-0005)", true)]
        [InlineData("Update (ODMS-6.2.1-0005)", false)]
        [InlineData("Update (v2) (ODMS-6.3.0-0005)", true)]
        [InlineData("Update (ODMS-7.0.0-0005)", true)]
        [InlineData("Update (ODMS-6.2.2-0006)", false)]
        [InlineData("Update (DSS-6.2.2-0005)", false)]
        [InlineData("Update ODMS-6.2.2-0005", false)]
        public void PatchPackageTitleMustNameOdms622OrLaterAndTheSameNumber(string title, bool valid)
        {
            using (Sandbox box = new Sandbox(installTarget: false))
            {
                box.MakePackage(Sandbox.PatchRoot + "/ODMS/6.2.0.0/R6200Patch0005.EXE", title);
                // Trace: 6.2.1 is below 6.2.2, 0006 is not 5, DSS is not ODMS, and a title without
                // brackets gives false. The (v2) ahead of the last bracket does not stop 6.3.0
                // from passing.
                Assert.Equal(valid, AppODMSPatch.GetInstance().IsValid("6.2.0.0", 5));
            }
        }
    }
}
