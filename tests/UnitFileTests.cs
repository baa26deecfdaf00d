/*
 * Tests that run UnitFile.exe under mono as a child process, pointing it at a test registry store
 * through MONO_REGISTRY_PATH. Each test records the Tomcat root in the registry and drops numbered
 * part files into WEB-INF/data under that root. It then checks the exit code and what is left in
 * the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Ionic.Zip;
using Xunit;

namespace Tests
{
    [Collection("Registry and forms")]
    public class UnitFileTests
    {
        /// <summary>Runs UnitFile.exe (from exeDir, else the build output) on a registry store.</summary>
        static int UnitFile(string store, string exeDir = null)
        {
            // UseShellExecute must be false for the environment variables set below to reach the
            // child process.
            ProcessStartInfo psi = new ProcessStartInfo("mono", (exeDir ?? AppDomain.CurrentDomain.BaseDirectory) + "/UnitFile.exe") { UseShellExecute = false };
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = store;
            // MONO_IOMAP=all lets mono resolve paths regardless of case and of backslash or slash
            // separators.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process p = Process.Start(psi))
            {
                // A run that hangs past 60 seconds fails the test instead of blocking it.
                Assert.True(p.WaitForExit(60000));
                return p.ExitCode;
            }
        }

        static string DataFolder(string tomcat)
        {
            return Directory.CreateDirectory(tomcat + "/webapps/acaddon/WEB-INF/data").FullName;
        }

        [Fact]
        public void JoinsThePartsInPartNumberOrderIntoAZipAndDeletesThem()
        {
            using (Installation inst = new Installation())
            {
                string data = DataFolder(inst.Root);
                inst.Set(@"SOFTWARE\AC6", "tomcat5path", inst.Root);
                byte[] zip;
                using (MemoryStream ms = new MemoryStream())
                using (ZipFile archive = new ZipFile())
                {
                    archive.AddEntry("update/readme.txt", string.Concat(Enumerable.Repeat("update ", 5000)));
                    archive.Save(ms);
                    zip = ms.ToArray();
                }
                // Part i spans cuts[i] up to cuts[i+1], so part 1 is the first 10 bytes and part
                // 10 ends at the archive's last byte.
                int[] cuts = { 0, 10, zip.Length / 3, zip.Length / 2, zip.Length };
                // Suffixes 1, 2, 9, 10 sort differently as text ("10" before "2"), so a correct
                // join proves the parts are ordered by number.
                string[] names = { "AC610UPD_1.exe", "AC610UPD_2.exe", "AC610UPD_9.exe", "AC610UPD_10.exe" };
                // Writing the files out of order keeps creation order from producing the right
                // sequence by chance.
                foreach (int i in new[] { 3, 1, 0, 2 })
                    File.WriteAllBytes(data + "/" + names[i], zip.Skip(cuts[i]).Take(cuts[i + 1] - cuts[i]).ToArray());

                Assert.Equal(0, UnitFile(Installation.Store));
                // The folder must hold nothing but the joined zip, so every part was deleted.
                Assert.Equal(new[] { data + "/AC610UPD.zip" }, Directory.GetFileSystemEntries(data));
                Assert.Equal(zip, File.ReadAllBytes(data + "/AC610UPD.zip"));
                using (ZipFile joined = ZipFile.Read(data + "/AC610UPD.zip"))
                    Assert.Equal("update/readme.txt", joined.Entries.Single().FileName);
            }
        }

        [Fact]
        public void ExitCodesTellWhatFailed()
        {
            using (Installation inst = new Installation())
            {
                string empty = Directory.CreateDirectory(inst.Root + "/empty-registry").FullName;
                // An empty store has no path value, giving exit code 1, as a path that does not
                // exist does next.
                Assert.Equal(1, UnitFile(empty));

                inst.Set(@"SOFTWARE\AC6", "tomcat5path", inst.Root + "/missing");
                Assert.Equal(1, UnitFile(Installation.Store));

                string data = DataFolder(inst.Root);
                inst.Set(@"SOFTWARE\AC6", "tomcat5path", inst.Root);
                // Exit code 2 means the data folder exists but holds no parts.
                Assert.Equal(2, UnitFile(Installation.Store));

                File.WriteAllText(data + "/AC610UPD_001.exe", "part");
                Directory.CreateDirectory(data + "/AC610UPD_002.exe");
                // A directory named like a part makes the join fail with exit code 3.
                Assert.Equal(3, UnitFile(Installation.Store));

                Directory.Delete(data + "/AC610UPD_002.exe");
                // File.Delete does not throw when the zip is absent, so this clears whatever the
                // previous run left.
                File.Delete(data + "/AC610UPD.zip");
                Directory.CreateDirectory(data + "/AC610UPD.zip");
                Assert.Equal(3, UnitFile(Installation.Store));

                // The value name comes from the TomcatPath setting when the exe's config sets it.
                string exeDir = Directory.CreateDirectory(inst.Root + "/exe").FullName;
                File.Copy(AppDomain.CurrentDomain.BaseDirectory + "/UnitFile.exe", exeDir + "/UnitFile.exe");
                File.WriteAllText(exeDir + "/UnitFile.exe.config",
                    "<configuration><appSettings><add key=\"TomcatPath\" value=\"installpath\" /></appSettings></configuration>");
                Directory.Delete(data + "/AC610UPD.zip");
                inst.Set(@"SOFTWARE\AC6", "tomcat5path", inst.Root + "/missing");
                inst.Set(@"SOFTWARE\AC6", "installpath", inst.Root);
                // tomcat5path points nowhere, so success shows the value name was taken from the
                // config's TomcatPath setting.
                Assert.Equal(0, UnitFile(Installation.Store, exeDir));
                // A lone part, even zero-padded as 001, becomes the zip byte for byte.
                Assert.Equal("part", File.ReadAllText(data + "/AC610UPD.zip"));
            }
        }
    }
}
