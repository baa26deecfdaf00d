/*
 * Runs the ACUpdate service end to end under Mono and checks its requests, results and event log.
 * Each Tomcat instance lays out a temporary webapps tree, copies in ACUpdate.exe with
 * DotNetZip.dll and mono-service.exe, and starts the service with its own lock file, event log
 * folder and account file. A test first writes version.txt, addon.zip and a request encrypted with
 * Cript3DES, then polls the Shift_JIS result file and the event log. The remaining tests check
 * that Cript3DES reads back its own cipher text and that installutil runs the project installer.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using ACUpdate;
using CommonUtility01;
using Ionic.Zip;
using Xunit;

namespace Tests
{
    public class ServiceTests
    {
        /// <summary>
        /// The result file is read as Shift_JIS text.
        /// </summary>
        static readonly Encoding ShiftJis = Encoding.GetEncoding("Shift_JIS");

        /// <summary>
        /// Reads a private static string of Service1 by reflection, so expectations follow the
        /// service's own messages; an unknown name makes GetField return null and GetValue then
        /// throws NullReferenceException.
        /// </summary>
        static string Message(string name)
        {
            return (string)typeof(Service1).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        [Fact]
        public void StartsAndStopsWithItsEventLogEntries()
        {
            using (Tomcat tomcat = new Tomcat())
            {
                tomcat.Start();
                // The service is stopped only once the log mentions the result file, so the
                // start-up entries are already written.
                tomcat.WaitFor(() => tomcat.EventLog().Contains("ACUpdateResult.txt"));
                tomcat.Stop();
                string log = tomcat.EventLog();
                Assert.Contains("アップデートサービスが開始されました", log);
                // Paths are logged with backslashes, joined to Webapps as the service sees it.
                Assert.Contains("(AcUpdateTXT)=" + tomcat.Webapps + @"\acaddon\WEB-INF\classes\AcUpdate.txt", log);
                Assert.Contains("(AcVersionTXT)=" + tomcat.Webapps + @"\AssetCoordinator\log\version.txt", log);
                Assert.Contains("(UpdateResultTXT)=" + tomcat.Webapps + @"\acaddon\WEB-INF\data\ACUpdateResult.txt", log);
                Assert.Contains("アップデートサービスが停止されました", log);
            }
        }

        [Fact]
        public void AppliesARequestAndReportsTheInstalledVersion()
        {
            using (Tomcat tomcat = new Tomcat())
            {
                tomcat.Version("6.1.0");
                // The installer takes longer than the service's next look at the request.
                tomcat.Zip(tomcat.Installer("6.2.0", 20000));
                tomcat.Request("tomcat", "secret", "6.2.0");
                tomcat.Start();
                // WaitForResult returns only once a whole line is written, here the version the
                // installer wrote to version.txt.
                Assert.Equal("6.2.0", tomcat.WaitForResult());
                // The compiled setup program joins its arguments with '|': the request's user, its
                // password, then the "DOM" field.
                Assert.Equal("tomcat|secret|DOM", File.ReadAllText(tomcat.Root + "/installer-args.txt"));
                Assert.Contains("Token Close成功", tomcat.EventLog());
                // After a success the request, addon.zip and the extracted addon folder are all
                // gone.
                tomcat.WaitFor(() => !File.Exists(tomcat.RequestFile));
                Assert.False(File.Exists(tomcat.Data + "/addon.zip"));
                Assert.False(Directory.Exists(tomcat.Data + "/addon"));
            }
        }

        [Fact]
        public void RefusesWithTheResultAndRemovesTheRequest()
        {
            // Expected results are prefixes: the general failure text followed by a specific one,
            // or a version message on its own.
            string failed = Message("msg_err_add");
            // Each case changes one input of a good request: a blank user, no version.txt, an
            // empty or below-6 version, version 6.3.0 above the requested 6.2.0, a wrong password
            // against the one account, no zip, a text file named addon.zip, or a zip without
            // setup.exe. Only the last case keeps its request.
            var cases = new[]
            {
                new { Name = "missing field", Version = "6.1.0", User = "", Password = "secret", Zip = "good", Expected = failed + Message("add_err_msg1"), RequestRemoved = true },
                new { Name = "no version.txt", Version = (string)null, User = "tomcat", Password = "secret", Zip = "good", Expected = failed + Message("add_err_msg2"), RequestRemoved = true },
                new { Name = "empty version", Version = "", User = "tomcat", Password = "secret", Zip = "good", Expected = Message("msg_err_version"), RequestRemoved = true },
                new { Name = "version below 6", Version = "5.9.0", User = "tomcat", Password = "secret", Zip = "good", Expected = Message("msg_err_version"), RequestRemoved = true },
                new { Name = "already applied", Version = "6.3.0", User = "tomcat", Password = "secret", Zip = "good", Expected = Message("msg_err_exists"), RequestRemoved = true },
                new { Name = "logon refused", Version = "6.1.0", User = "tomcat", Password = "wrong", Zip = "good", Expected = failed + Message("add_err_msg3"), RequestRemoved = true },
                new { Name = "zip missing", Version = "6.1.0", User = "tomcat", Password = "secret", Zip = "none", Expected = failed + Message("add_err_msg5"), RequestRemoved = true },
                new { Name = "zip broken", Version = "6.1.0", User = "tomcat", Password = "secret", Zip = "broken", Expected = failed + Message("add_err_msg5"), RequestRemoved = true },
                new { Name = "installer missing", Version = "6.1.0", User = "tomcat", Password = "secret", Zip = "empty", Expected = failed + Message("add_err_msg6"), RequestRemoved = false },
            };
            // All nine services start before any result is awaited, so their waits overlap instead
            // of adding up.
            Tomcat[] tomcats = cases.Select(c => new Tomcat()).ToArray();
            try
            {
                for (int i = 0; i < cases.Length; i++)
                {
                    var c = cases[i];
                    Tomcat tomcat = tomcats[i];
                    if (c.Version != null) tomcat.Version(c.Version);
                    // "none" writes no zip at all, and "empty" zips only a readme.
                    if (c.Zip == "good") tomcat.Zip(tomcat.Installer("6.2.0"));
                    if (c.Zip == "empty") tomcat.Zip(null);
                    if (c.Zip == "broken") File.WriteAllText(tomcat.Data + "/addon.zip", "not a zip");
                    tomcat.Request(c.User, c.Password, "6.2.0");
                    tomcat.Start();
                }
                for (int i = 0; i < cases.Length; i++)
                {
                    Tomcat tomcat = tomcats[i];
                    // StartsWith lets the result carry more text after the expected message.
                    Assert.True(tomcat.WaitForResult().StartsWith(cases[i].Expected), cases[i].Name);
                    // Every case must delete addon.zip; the request is awaited only where it
                    // should vanish, and its presence is then checked either way.
                    tomcat.WaitFor(() => !File.Exists(tomcat.Data + "/addon.zip") && (!cases[i].RequestRemoved || !File.Exists(tomcat.RequestFile)));
                    Assert.Equal(cases[i].RequestRemoved, !File.Exists(tomcat.RequestFile));
                }
            }
            finally
            {
                // finally stops every service and deletes every tree even when an assertion fails
                // midway.
                foreach (Tomcat tomcat in tomcats) tomcat.Dispose();
            }
        }

        [Fact]
        public void EncryptedTextReadsBackWholeAndOtherFilesGiveNull()
        {
            string file = Path.GetTempFileName();
            // Fields are separated by U+000B, as in Request, and the last one holds non-ASCII
            // text.
            string text = "remote\u000B20261213\u000Bsrv\u000B8080\u000B管理者";
            Cript3DES des = new Cript3DES();
            Assert.True(des.EncryptTextToFile(text, file));
            Assert.Equal(text, des.DecryptTextFromFile(file));
            // DecryptTextFromMemory returns the text with a trailing newline that
            // DecryptTextFromFile does not add.
            Assert.Equal(text + Environment.NewLine, des.DecryptTextFromMemory(File.ReadAllBytes(file)));
            File.WriteAllText(file, "plain text, not cipher text");
            // A file that is not cipher text decrypts to null rather than throwing.
            Assert.Null(des.DecryptTextFromFile(file));
            File.Delete(file);
        }

        [Fact]
        public void InstallutilFindsAndRunsTheProjectInstaller()
        {
            // Mono's installutil loads ACUpdate.exe from the test output folder; exit code 0 and
            // the two hook names in its output show the installer class was found and run through
            // install and commit.
            ProcessStartInfo psi = new ProcessStartInfo("mono", "/usr/lib/mono/4.5/installutil.exe ACUpdate.exe")
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (Process p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
                Assert.Contains("OnAfterInstall", output);
                Assert.Contains("OnCommitted", output);
            }
        }

        /// <summary>
        /// A temporary &lt;tomcat&gt;/webapps tree with the real ACUpdate.exe in acaddon/bin, run by
        /// mono-service as the README says, with the Win32 stand-in and one account for it.
        /// </summary>
        sealed class Tomcat : IDisposable
        {
            /// <summary>
            /// A GUID in the name gives each instance its own tree, so instances running at the
            /// same time never share files.
            /// </summary>
            public readonly string Root = Path.Combine(Path.GetTempPath(), "acupdate-" + Guid.NewGuid().ToString("N"));
            public string Webapps { get { return Root + "/webapps"; } }
            public string Data { get { return Webapps + "/acaddon/WEB-INF/data"; } }
            public string RequestFile { get { return Webapps + "/acaddon/WEB-INF/classes/AcUpdate.txt"; } }
            string Bin { get { return Webapps + "/acaddon/bin"; } }
            Process service;

            public Tomcat()
            {
                Directory.CreateDirectory(Bin);
                Directory.CreateDirectory(Data);
                Directory.CreateDirectory(Path.GetDirectoryName(RequestFile));
                Directory.CreateDirectory(Webapps + "/AssetCoordinator/log");
                string here = AppDomain.CurrentDomain.BaseDirectory;
                // The service runs from copies in acaddon/bin, next to DotNetZip.dll.
                foreach (string name in new[] { "ACUpdate.exe", "DotNetZip.dll" })
                    File.Copy(Path.Combine(here, name), Bin + "/" + name);
                File.Copy("/usr/lib/mono/4.5/mono-service.exe", Bin + "/mono-service.exe");
                // One account, user tomcat with password secret, handed to the service through
                // LOGON_ACCOUNTS.
                File.WriteAllText(Root + "/accounts.txt", "tomcat secret\n");
            }

            public void Version(string version)
            {
                // The same "version=" line ending in CRLF that the compiled installer writes.
                File.WriteAllText(Webapps + "/AssetCoordinator/log/version.txt", "version=" + version + "\r\n");
            }

            /// <summary>Test data: an add-on installer that records its arguments and installs the version.</summary>
            public string Installer(string version, int milliseconds = 0)
            {
                string exe = Root + "/setup.exe";
                // Builds a small C# program that sleeps, writes its arguments joined by '|' to
                // installer-args.txt, then writes version.txt with the new version.
                // CSharpCodeProvider compiles it to setup.exe, and any compile error fails the
                // test.
                string source = "class Setup { static void Main(string[] a) { System.Threading.Thread.Sleep(" + milliseconds + ");"
                    + " System.IO.File.WriteAllText(@\"" + Root + "/installer-args.txt\", string.Join(\"|\", a));"
                    + " System.IO.File.WriteAllText(@\"" + Webapps + "/AssetCoordinator/log/version.txt\", \"version=" + version + "\\r\\n\"); } }";
                CompilerResults built = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(
                    new CompilerParameters { GenerateExecutable = true, OutputAssembly = exe }, source);
                Assert.Empty(built.Errors);
                return exe;
            }

            public void Zip(string installer)
            {
                using (ZipFile zip = new ZipFile())
                {
                    // The installer goes to the zip's root as setup.exe; null gives a zip holding
                    // only readme.txt.
                    if (installer != null) zip.AddFile(installer, "");
                    else zip.AddEntry("readme.txt", "no installer");
                    zip.Save(Data + "/addon.zip");
                }
            }

            public void Request(string user, string password, string version)
            {
                // Eleven fields are joined by U+000B and encrypted into AcUpdate.txt. User,
                // password and version are the sixth to eighth, right after "DOM". They are
                // followed by the zip, the extraction folder and the installer path, each relative
                // to webapps.
                string[] fields = { "remote", "20261213", "srv", "8080", "DOM", user, password, version,
                    @"\acaddon\WEB-INF\data\addon.zip", @"\acaddon\WEB-INF\data\addon", @"\acaddon\WEB-INF\data\addon\setup.exe" };
                Assert.True(new Cript3DES().EncryptTextToFile(string.Join("\u000B", fields), RequestFile));
            }

            public void Start()
            {
                // mono-service writes its process id to the -l lock file, which Stop reads to end
                // the service.
                ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Bin + "/mono-service.exe\" -l:\"" + Root + "/lock\" \"" + Bin + "/ACUpdate.exe\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                };
                // MONO_IOMAP=all lets Mono open the service's backslash paths case-insensitively
                // on this file system.
                psi.EnvironmentVariables["MONO_IOMAP"] = "all";
                // A local event log keeps each entry as a numbered file under
                // Root/eventlog/<source>, which EventLog reads back.
                psi.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Root + "/eventlog";
                // LD_LIBRARY_PATH lets the service load native libraries from the test output
                // folder.
                psi.EnvironmentVariables["LD_LIBRARY_PATH"] = AppDomain.CurrentDomain.BaseDirectory;
                psi.EnvironmentVariables["LOGON_ACCOUNTS"] = Root + "/accounts.txt";
                service = Process.Start(psi);
                // Both redirected streams are drained asynchronously, so the service never blocks
                // on a full pipe.
                service.BeginOutputReadLine();
                service.BeginErrorReadLine();
            }

            public void WaitFor(Func<bool> done)
            {
                // Polls every 200 ms and fails after 90 s, putting the event log into the failure
                // message.
                Stopwatch watch = Stopwatch.StartNew();
                while (!done())
                {
                    Assert.True(watch.Elapsed < TimeSpan.FromSeconds(90), "timed out; event log:\n" + EventLog());
                    Thread.Sleep(200);
                }
            }

            public string WaitForResult()
            {
                string file = Data + "/ACUpdateResult.txt", text = "";
                WaitFor(() =>
                {
                    // IOException is ignored while the service still holds the file; the previous
                    // text stays until the next poll.
                    try { text = File.Exists(file) ? File.ReadAllText(file, ShiftJis) : ""; }
                    catch (IOException) { }
                    // A trailing newline marks a finished line, so a half-written result is never
                    // returned.
                    return text.EndsWith(Environment.NewLine);
                });
                return text.TrimEnd();
            }

            public string EventLog()
            {
                string dir = Root + "/eventlog/AssetCoordinatorUpdate";
                if (!Directory.Exists(dir)) return "";
                // Entries are ordered by their numeric file names, so 10 follows 9 and not 1.
                return string.Join("\n", Directory.GetFiles(dir).OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f))).Select(File.ReadAllText));
            }

            public void Stop()
            {
                // A null process means the service was never started or is already stopped, so
                // Stop can run again from Dispose.
                if (service == null) return;
                WaitFor(() => File.Exists(Root + "/lock"));
                // kill with no signal option sends SIGTERM to that process id; the service then
                // gets 20 s to exit.
                Process.Start("kill", File.ReadAllText(Root + "/lock").Trim()).WaitForExit();
                Assert.True(service.WaitForExit(20000), "service did not stop");
                service = null;
            }

            public void Dispose()
            {
                Stop();
                Directory.Delete(Root, true);
            }
        }
    }
}
