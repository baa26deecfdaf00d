/*
 * Runs the uninstaller's Form1 against an Installation: a temporary folder of logging scripts and
 * registry keys in a private Mono store. Press builds the form, clicks one step button and answers
 * every message box through Ui.Run, returning the box texts. The tests then compare the logged
 * calls, the registry and the folders left behind. StartMain runs the real Main on its own thread
 * to test the single-start guard and the close button.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AssetCoordinator6_Uninstall;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    [Collection("Registry and forms")]
    public class UninstallerTests
    {
        const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        /// <summary>
        /// Product and connector each have two uninstall keys; the two step 1 tests pair Product
        /// with Connector64 and Product64 with Connector, so each of the four keys is used once.
        /// </summary>
        const string Product = Uninstall + "{8B88080F-EC75-4AC5-8A55-D000FFFE37F9}", Product64 = Uninstall + "{65DD13A6-D09C-45D8-BB1D-60C775C050BD}";
        const string Connector = Uninstall + "{29935E66-92EA-4601-8602-58BDF54A92B3}", Connector64 = Uninstall + "{D51778A6-D0A3-4BFF-9003-4AA27C0CB7D9}";
        const string Setup = @"SOFTWARE\Microsoft\Microsoft SQL Server\MSSQL10_50.MSSQLSERVER\Setup";
        const string SqlUninstall = Uninstall + "Microsoft SQL Server 2008 R2";
        /// <summary>
        /// Step 3 picks the native client key from PROCESSOR_ARCHITECTURE under this key.
        /// </summary>
        const string Architecture = @"SYSTEM\CurrentControlSet\Control\Session Manager\Environment";
        const string Step1Done = "AssetCoordinator サービス/コンテンツ アンインストール完了しました。";
        /// <summary>
        /// Registry trees that step 3 must remove whole.
        /// </summary>
        static readonly string[] SqlTrees = { @"SOFTWARE\Microsoft\MSSQLServer", @"SOFTWARE\Microsoft\MS SQL Server", @"SYSTEM\CurrentControlSet\Services\MSSQLServer", @"SYSTEM\CurrentControlSet\Services\SQLServerAgent" };
        /// <summary>
        /// Main is private and static, so it is invoked through reflection.
        /// </summary>
        static readonly MethodInfo Main = typeof(Form1).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>Builds Form1, shows it and presses one of its buttons, answering every message box.</summary>
        static List<string> Press(string button, DialogResult answer, Action<Form1> check = null)
        {
            return Ui.Run(() =>
            {
                using (Form1 form = new Form1())
                {
                    form.Show();
                    Ui.Button(form, button).PerformClick();
                    // check runs after the click while the form is still open, so it can read the
                    // buttons' Enabled.
                    if (check != null) check(form);
                }
            }, answer);
        }

        static void StepsOffered(Form1 form, bool step1, bool step2, bool step3)
        {
            // Compares the Enabled of button1 to button3, the three steps, in that order.
            Assert.Equal(new[] { step1, step2, step3 }, new[] { "button1", "button2", "button3" }.Select(b => Ui.Button(form, b).Enabled));
        }

        /// <summary>Starts the program through its Main on a thread of its own and waits for its window.</summary>
        static Form1 StartMain(out Thread thread)
        {
            thread = new Thread(() => Main.Invoke(null, null));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Polls up to 300 times, 100 ms apart (about 30 s), until a Form1 with a window
            // exists.
            for (int i = 0; i < 300; i++, Thread.Sleep(100))
            {
                // OpenForms can change while Main's thread opens the form; the
                // InvalidOperationException that the enumeration then throws only means try again.
                try
                {
                    Form1 form = Application.OpenForms.OfType<Form1>().FirstOrDefault();
                    if (form != null && form.IsHandleCreated) return form;
                }
                catch (InvalidOperationException) { }
            }
            throw new TimeoutException("Form1 did not open");
        }

        static string Tomcat(Installation inst)
        {
            // A tomcat folder with the two programs that step 1 runs, seven folders and four
            // files, all of which step 1 removes.
            string tomcat = inst.Root + "/tomcat";
            inst.Program(tomcat + "/bin/ac_service.bat");
            inst.Program(tomcat + "/webapps/acaddon/bin/instsrv.exe");
            foreach (string dir in new[] { "common", "conf", "logs", "server", "shared", "temp", "work" })
                Directory.CreateDirectory(tomcat + "/" + dir);
            foreach (string file in new[] { "LICENSE", "NOTICE", "RELEASE-NOTES", "RUNNING.txt" })
                File.WriteAllText(tomcat + "/" + file, "");
            return tomcat;
        }

        static string[] Step1Calls(string tomcat)
        {
            // The order in which step 1 must call them: the service batch file, instsrv with the
            // backslash path of ACUpdate.exe, the product uninstaller with its /S, then the
            // connector.
            return new[] { "ac_service.bat remove", "instsrv.exe /u " + tomcat + @"\webapps\acaddon\bin\ACUpdate.exe", "product /S", "connector" };
        }

        [Fact]
        public void FormOpensWithItsThreeStepsAndClose()
        {
            string[] texts = null;
            Ui.Run(() =>
            {
                using (Form1 form = new Form1())
                {
                    form.Show();
                    texts = new[] { "button1", "button2", "button3", "button4" }.Select(b => Ui.Button(form, b).Text).ToArray();
                    Assert.NotNull(form.BackgroundImage);
                    Assert.NotNull(form.Icon);
                }
            });
            Assert.Equal(new[] { "STEP 1 開始", "STEP 2 開始", "STEP 3 開始", "CLOSE" }, texts);
        }

        [Fact]
        public void MainRefusesASecondStartWhileOneRuns()
        {
            Thread first;
            Form1 form = StartMain(out first);
            List<string> boxes = Ui.Run(() => Main.Invoke(null, null));
            form.Invoke((Action)form.Close);
            Assert.True(first.Join(30000));
            Assert.Equal(new[] { "AssetCoordinator6_Uninstallerを複数起動することはできません。" }, boxes);
        }

        [Fact]
        public void CloseEndsTheProgram()
        {
            Thread first;
            Form1 form = StartMain(out first);
            form.Invoke((Action)(() => Ui.Button(form, "button4").PerformClick()));
            Assert.True(first.Join(30000));
        }

        [Fact]
        public void Step1RemovesTheServicesContentAndUninstallers()
        {
            using (Installation inst = new Installation())
            {
                string tomcat = Tomcat(inst);
                // The folder comes from tomcat5path here, and from the service's ImagePath in the
                // next test.
                inst.Set(@"SOFTWARE\AC6", "tomcat5path", tomcat);
                inst.Set(Product, "UninstallString", inst.Program(inst.Root + "/product") + " /S");
                inst.Set(Connector64, "UninstallString", inst.Program(inst.Root + "/connector"));
                // After step 1 only steps 2 and 3 stay offered.
                List<string> boxes = Press("button1", DialogResult.OK, form => StepsOffered(form, false, true, true));
                Assert.Equal(new[] { Step1Done }, boxes);
                Assert.Equal(Step1Calls(tomcat), inst.Calls());
                // With nothing else in it, the whole tomcat folder goes.
                Assert.False(Directory.Exists(tomcat));
            }
        }

        [Fact]
        public void Step1TakesTheFolderFromImagePathAndKeepsARootThatIsNotEmpty()
        {
            using (Installation inst = new Installation())
            {
                string tomcat = Tomcat(inst);
                File.WriteAllText(tomcat + "/keep.txt", "");
                // The quoted path of tomcat5.exe under bin is read back up to the tomcat folder.
                inst.Set(@"SYSTEM\CurrentControlSet\Services\AssetCoordinator6", "ImagePath", "\"" + tomcat + "\\bin\\tomcat5.exe\" //RS//AssetCoordinator6");
                inst.Set(Product64, "UninstallString", inst.Program(inst.Root + "/product") + " /S");
                inst.Set(Connector, "UninstallString", inst.Program(inst.Root + "/connector"));
                Assert.Equal(new[] { Step1Done }, Press("button1", DialogResult.OK));
                Assert.Equal(Step1Calls(tomcat), inst.Calls());
                // Everything step 1 knows is removed, and keep.txt keeps the root folder in place.
                Assert.Equal(new[] { tomcat + "/keep.txt" }, Directory.GetFileSystemEntries(tomcat));
            }
        }

        [Fact]
        public void Step1WithNothingInstalledSaysSoAndOffersSteps2And3()
        {
            List<string> boxes = Press("button1", DialogResult.OK, form => StepsOffered(form, false, true, true));
            Assert.Equal(2, boxes.Count);
            // With no keys, step 1 first reports the service already gone, then still shows its
            // completion box.
            Assert.EndsWith("[AssetCoordinator6]サービスが既にアンインストールされています。", boxes[0]);
            Assert.Equal(Step1Done, boxes[1]);
        }

        [Fact]
        public void Step2UninstallsTheMaintenanceToolWithX()
        {
            using (Installation inst = new Installation())
            {
                // A fresh uppercase GUID on each run keeps this key apart from any other.
                string guid = "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";
                inst.Set(Uninstall + guid, "DisplayName", "Asset Coordinator 6 MaintenanceTool");
                // Stored with /I, yet the entry still ends up removed from the store.
                inst.Set(Uninstall + guid, "UninstallString", "MsiExec.exe /I" + guid);
                // Mono's registry keeps what this process has read, so Form1 still sees the entry that
                // MsiExec removed from the store and offers the step again instead of reporting success.
                List<string> boxes = Press("button2", DialogResult.OK, form => StepsOffered(form, true, true, true));
                // InStore reads the folders on disk rather than going through the registry API.
                Assert.False(Installation.InStore(Uninstall + guid));
                // No message box: neither success nor failure is reported.
                Assert.Empty(boxes);
            }
        }

        [Theory]
        [InlineData("AMD64", "{D186FB22-A57C-4B93-880A-D1A11090E996}", true)]
        [InlineData("x86", "{CE213242-2C17-4E62-9802-78C2DA800276}", true)]
        [InlineData("AMD64", "{D186FB22-A57C-4B93-880A-D1A11090E996}", false)]
        public void Step3UninstallsSqlServerAndItsNativeClient(string architecture, string nativeClient, bool sqlProgramDir)
        {
            // Without SqlProgramDir the folders' paths would start at the root, whose MSSQL folder must stay.
            bool atRoot = !sqlProgramDir && !Directory.Exists("/MSSQL");
            // Only a /MSSQL created here is deleted in finally; one that already existed is left
            // alone and not checked.
            if (atRoot) Directory.CreateDirectory("/MSSQL/DATA");
            try
            {
                using (Installation inst = new Installation())
                {
                    string sql = inst.Root + "/sql";
                    Directory.CreateDirectory(sql + "/MSSQL10_50.MSSQLSERVER/MSSQL/DATA");
                    Directory.CreateDirectory(sql + "/MSSQL/DATA");
                    inst.Set(Architecture, "PROCESSOR_ARCHITECTURE", architecture);
                    if (sqlProgramDir) inst.Set(Setup, "SqlProgramDir", sql);
                    // setup100 gets /Action=Uninstall; nativeclient sits under the GUID that
                    // matches the architecture.
                    inst.Set(SqlUninstall, "UninstallString", inst.Program(inst.Root + "/setup100") + " /Action=Uninstall");
                    inst.Set(Uninstall + nativeClient, "UninstallString", inst.Program(inst.Root + "/nativeclient"));
                    // A Parameters subkey with a value makes each tree exist before the step.
                    foreach (string tree in SqlTrees) inst.Set(tree + @"\Parameters", "Name", "value");
                    // Yes answers every box, and the first box's text is not checked.
                    List<string> boxes = Press("button3", DialogResult.Yes);
                    Assert.Equal(new[] { "引き続き、SQL Server 2008 R2 Native Client をアンインストールします。", "SQL Server 2008 R2 Expressのアンインストールが完了しました。" }, boxes.Skip(1));
                    // Only two programs run, in this order.
                    Assert.Equal(new[] { "setup100 /Action=Uninstall", "nativeclient" }, inst.Calls());
                    Assert.All(SqlTrees, tree => Assert.Null(Registry.LocalMachine.OpenSubKey(tree)));
                    string[] folders = { sql + "/MSSQL10_50.MSSQLSERVER", sql + "/MSSQL" };
                    // With SqlProgramDir both folders under it are removed; without it the folders
                    // stay, and so does /MSSQL/DATA at the root where it was created.
                    Assert.Equal(sqlProgramDir ? new string[0] : folders, folders.Where(Directory.Exists));
                    if (atRoot) Assert.True(Directory.Exists("/MSSQL/DATA"));
                }
            }
            finally
            {
                if (atRoot && Directory.Exists("/MSSQL")) Directory.Delete("/MSSQL", true);
            }
        }

        [Fact]
        public void Step3DoesNothingAfterNoAndSaysSoWithoutAnUninstallString()
        {
            using (Installation inst = new Installation())
            {
                inst.Set(Architecture, "PROCESSOR_ARCHITECTURE", "AMD64");
                inst.Set(Setup, "SqlProgramDir", inst.Root);
                // Without an UninstallString, Yes leads only to the already-uninstalled-or-invalid
                // message after the first box.
                Assert.Equal(new[] { "既にSQL Serverがアンインストールされているか、値が不正でアンインストールできませんでした。" }, Press("button3", DialogResult.Yes).Skip(1));
                inst.Set(SqlUninstall, "UninstallString", inst.Program(inst.Root + "/setup100"));
                // Answering No gives one box only, leaves all three steps offered and runs
                // nothing.
                Assert.Single(Press("button3", DialogResult.No, form => StepsOffered(form, true, true, true)));
                // An empty log also proves that the first press ran no program.
                Assert.Empty(inst.Calls());
            }
        }
    }
}
