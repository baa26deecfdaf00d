/*
 * Runs a three-step uninstaller window. Step 1 removes two services, deletes the installed folders
 * and runs two further uninstallers. Step 2 finds and runs the maintenance tool's uninstaller.
 * Step 3 removes the database server and its client library, then clears its registry keys and
 * data folders. Each step reads install paths and uninstall commands from HKEY_LOCAL_MACHINE,
 * either through Microsoft.Win32.Registry or through getRegQueryValueEx, which reads the 64-bit
 * view through advapi32. Each step runs those commands through the command interpreter and waits
 * for them to end, and the step handlers switch the other buttons off and on around that work. A
 * failing step shows the exception text with an "already uninstalled" note instead of stopping the
 * program, and a named mutex in Main keeps a second copy from starting.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

// *************** (1) Microsoft.Win32の追加
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace AssetCoordinator6_Uninstall
{
	/// <summary>
	/// AC6環境のアンインストール処理を行う
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox1;
		/// <summary>
		/// button1, button2 and button3 start steps 1, 2 and 3, and button4 closes the program;
		/// each step handler changes Enabled on these buttons while it runs, as described in the
		/// handlers.
		/// </summary>
		private NORVATIA.PalletGUI.GraphicButton button1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.GroupBox groupBox3;
		private NORVATIA.PalletGUI.GraphicButton button2;
        private NORVATIA.PalletGUI.GraphicButton button4;
		/// <summary>
		/// process1 runs the service removal batch file and process2 runs the service removal tool,
		/// both in step 1; SynchronizingObject is set to the form in InitializeComponent, so their
		/// events would be raised on the UI thread.
		/// </summary>
		private System.Diagnostics.Process process1;
        private NORVATIA.PalletGUI.GraphicButton button3;
        private Label label4;
		private System.Diagnostics.Process process2;
		private System.ComponentModel.Container components;

        //****************(2) HKEY_LOCAL_MACHINEの追加
        // RegistryKeyのポインタを得る(RegistryKey型はC#専用)
        public static UIntPtr HKEY_LOCAL_MACHINE = new System.UIntPtr(0x80000002);
        public static UIntPtr HKEY_CURRENT_USER = new System.UIntPtr(0x80000001);

        //インストール先情報を保持
        private string tomcat5path = null;
        /// <summary>
        /// Cleared at the start of every step-2 click and filled from the matching Uninstall entry;
        /// tomcat5path above is reassigned by each step-1 click, and keeps its earlier value when
        /// that click fails before reaching the assignment.
        /// </summary>
        private string maintenanceUninstallString = null;

        // レジストリキーのフルパスを指定して、指定したレジストリキーを開く関数
        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        public static extern int RegOpenKeyEx(UIntPtr hKey, string subKey, int ulOptions, int samDesired, out UIntPtr hkResult);

        // レジストリ値を取得する関数
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int RegQueryValueEx(
                UIntPtr hKey, string lpValueName, int
                lpReserved, out uint lpType, System.Text.StringBuilder
                lpData, ref uint lpcbData);

        // openされているレジストリキーを閉じる
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern int RegCloseKey(UIntPtr hKey);
		
		/// <summary>
		/// Only builds the controls; no registry value is read until a step button is clicked.
		/// </summary>
		public Form1()
		{       
			InitializeComponent();
		}
        
        /// <summary>
        /// ディレクトリを再帰的に削除する。
        /// </summary>
        /// <param name="dir">削除するディレクトリ</param>
        public static void DeleteDirectory(string dir)
        {
            // The read-only flags are cleared across the whole tree first, because a recursive
            // delete fails when it reaches a read-only file.
            System.IO.DirectoryInfo di =
                new System.IO.DirectoryInfo(dir);

            //ReadOnly属性を削除する
            RemoveReadonlyAttribute(di);

            //ディレクトリを根こそぎ削除する
            di.Delete(true);
        }

        /// <summary>
        /// 指定したDirectoryInfoオブジェクトのReadOnly属性を解除する。
        /// サブフォルダ・ファイルについても再帰的に属性解除する。
        /// </summary>
        /// <param name="dirInfo">属性を解除するDirectoryInfoオブジェクト</param>
        public static void RemoveReadonlyAttribute(System.IO.DirectoryInfo dirInfo)
        {
            //ReadOnly属性がついているときははずす
            if ((dirInfo.Attributes & System.IO.FileAttributes.ReadOnly) ==
                System.IO.FileAttributes.ReadOnly)
                dirInfo.Attributes = System.IO.FileAttributes.Normal;

            //ディレクトリ以外すべてのファイル、ディレクトリの属性を削除
            foreach (System.IO.FileInfo fi in dirInfo.GetFiles())
            {
                //ReadOnly属性がついているときははずす
                if ((fi.Attributes & System.IO.FileAttributes.ReadOnly) ==
                    System.IO.FileAttributes.ReadOnly)
                    fi.Attributes = System.IO.FileAttributes.Normal;
            }

            //再帰を使って、サブディレクトリの属性もすべて解除
            foreach (System.IO.DirectoryInfo di in dirInfo.GetDirectories())
            {
                // Depth first: each subfolder gets the same treatment before the loop moves on, so
                // every file and folder below dirInfo is visited once. Setting Normal replaces the
                // whole attribute set, so a read-only item also loses flags such as Hidden, while
                // items without ReadOnly keep theirs.
                RemoveReadonlyAttribute(di);
            }
        }

        /// <summary>
        /// 使用中のリソースを解放する
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose or form close; the base
			// class gets the call in both cases.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Form初期化
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.button1 = new NORVATIA.PalletGUI.GraphicButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.button3 = new NORVATIA.PalletGUI.GraphicButton();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.button2 = new NORVATIA.PalletGUI.GraphicButton();
            this.button4 = new NORVATIA.PalletGUI.GraphicButton();
            this.process1 = new System.Diagnostics.Process();
            this.process2 = new System.Diagnostics.Process();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("MS UI Gothic", 9F);
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(18, 7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(266, 30);
            this.label1.TabIndex = 0;
            this.label1.Text = "Asset Coordinator 6 のUninstall を行ないます。\n[STEP]順に処理を実行してください" +
    "。";
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = System.Drawing.Color.Transparent;
            this.groupBox1.Controls.Add(this.button1);
            this.groupBox1.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Bold);
            this.groupBox1.ForeColor = System.Drawing.Color.White;
            this.groupBox1.Location = new System.Drawing.Point(8, 43);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(276, 55);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "[ STEP 1 ] Service / Web Application Uninstall ";
            // 
            // button1
            // 
            this.button1.BackColor = System.Drawing.Color.Black;
            this.button1.ButtonColor = NORVATIA.PalletGUI.GraphicButton.ButtonColorMode.Green;
            this.button1.DisableForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(127)))), ((int)(((byte)(127)))));
            this.button1.Font = new System.Drawing.Font("MS UI Gothic", 9.5F, System.Drawing.FontStyle.Bold);
            this.button1.ForeColor = System.Drawing.Color.White;
            this.button1.ImageInvalidState = ((System.Drawing.Image)(resources.GetObject("button1.ImageInvalidState")));
            this.button1.ImageNormalState = ((System.Drawing.Image)(resources.GetObject("button1.ImageNormalState")));
            this.button1.ImagePushedState = ((System.Drawing.Image)(resources.GetObject("button1.ImagePushedState")));
            this.button1.ImageRollOverState = ((System.Drawing.Image)(resources.GetObject("button1.ImageRollOverState")));
            this.button1.Location = new System.Drawing.Point(10, 22);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(258, 25);
            this.button1.TabIndex = 0;
            this.button1.Text = "STEP 1 開始";
            this.button1.TextImageRelation = NORVATIA.PalletGUI.TextImageRelation.Overlay;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.BackColor = System.Drawing.Color.Transparent;
            this.groupBox2.Controls.Add(this.button3);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Bold);
            this.groupBox2.ForeColor = System.Drawing.Color.White;
            this.groupBox2.Location = new System.Drawing.Point(8, 163);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(276, 81);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "[ STEP 3 ]SQL Server Uninstall";
            // 
            // button3
            // 
            this.button3.BackColor = System.Drawing.Color.Black;
            this.button3.ButtonColor = NORVATIA.PalletGUI.GraphicButton.ButtonColorMode.Green;
            this.button3.DisableForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(127)))), ((int)(((byte)(127)))));
            this.button3.Font = new System.Drawing.Font("MS UI Gothic", 9.5F, System.Drawing.FontStyle.Bold);
            this.button3.ForeColor = System.Drawing.Color.White;
            this.button3.ImageInvalidState = ((System.Drawing.Image)(resources.GetObject("button3.ImageInvalidState")));
            this.button3.ImageNormalState = ((System.Drawing.Image)(resources.GetObject("button3.ImageNormalState")));
            this.button3.ImagePushedState = ((System.Drawing.Image)(resources.GetObject("button3.ImagePushedState")));
            this.button3.ImageRollOverState = ((System.Drawing.Image)(resources.GetObject("button3.ImageRollOverState")));
            this.button3.Location = new System.Drawing.Point(9, 50);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(258, 25);
            this.button3.TabIndex = 1;
            this.button3.Text = "STEP 3 開始";
            this.button3.TextImageRelation = NORVATIA.PalletGUI.TextImageRelation.Overlay;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("MS UI Gothic", 9F);
            this.label2.ForeColor = System.Drawing.Color.Cyan;
            this.label2.Location = new System.Drawing.Point(14, 20);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(246, 28);
            this.label2.TabIndex = 0;
            this.label2.Text = "SQL Server がインストールしてあるPCで実行してください。";
            // 
            // groupBox3
            // 
            this.groupBox3.BackColor = System.Drawing.Color.Transparent;
            this.groupBox3.Controls.Add(this.button2);
            this.groupBox3.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Bold);
            this.groupBox3.ForeColor = System.Drawing.Color.White;
            this.groupBox3.Location = new System.Drawing.Point(8, 102);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(276, 54);
            this.groupBox3.TabIndex = 2;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "[ STEP 2 ] AC6 MaintenanceTool Uninstall ";
            // 
            // button2
            // 
            this.button2.BackColor = System.Drawing.Color.Black;
            this.button2.ButtonColor = NORVATIA.PalletGUI.GraphicButton.ButtonColorMode.Green;
            this.button2.DisableForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(127)))), ((int)(((byte)(127)))));
            this.button2.Font = new System.Drawing.Font("MS UI Gothic", 9.5F, System.Drawing.FontStyle.Bold);
            this.button2.ForeColor = System.Drawing.Color.White;
            this.button2.ImageInvalidState = ((System.Drawing.Image)(resources.GetObject("button2.ImageInvalidState")));
            this.button2.ImageNormalState = ((System.Drawing.Image)(resources.GetObject("button2.ImageNormalState")));
            this.button2.ImagePushedState = ((System.Drawing.Image)(resources.GetObject("button2.ImagePushedState")));
            this.button2.ImageRollOverState = ((System.Drawing.Image)(resources.GetObject("button2.ImageRollOverState")));
            this.button2.Location = new System.Drawing.Point(10, 22);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(258, 25);
            this.button2.TabIndex = 0;
            this.button2.Text = "STEP 2 開始";
            this.button2.TextImageRelation = NORVATIA.PalletGUI.TextImageRelation.Overlay;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button4
            // 
            this.button4.BackColor = System.Drawing.Color.Black;
            this.button4.ButtonColor = NORVATIA.PalletGUI.GraphicButton.ButtonColorMode.Green;
            this.button4.DisableForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(127)))), ((int)(((byte)(127)))));
            this.button4.Font = new System.Drawing.Font("MS UI Gothic", 9.5F, System.Drawing.FontStyle.Bold);
            this.button4.ForeColor = System.Drawing.Color.White;
            this.button4.ImageInvalidState = ((System.Drawing.Image)(resources.GetObject("button4.ImageInvalidState")));
            this.button4.ImageNormalState = ((System.Drawing.Image)(resources.GetObject("button4.ImageNormalState")));
            this.button4.ImagePushedState = ((System.Drawing.Image)(resources.GetObject("button4.ImagePushedState")));
            this.button4.ImageRollOverState = ((System.Drawing.Image)(resources.GetObject("button4.ImageRollOverState")));
            this.button4.Location = new System.Drawing.Point(186, 286);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(98, 25);
            this.button4.TabIndex = 4;
            this.button4.Text = "CLOSE";
            this.button4.TextImageRelation = NORVATIA.PalletGUI.TextImageRelation.Overlay;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // process1
            // 
            this.process1.StartInfo.Domain = "";
            this.process1.StartInfo.LoadUserProfile = false;
            this.process1.StartInfo.Password = null;
            this.process1.StartInfo.StandardErrorEncoding = null;
            this.process1.StartInfo.StandardOutputEncoding = null;
            this.process1.StartInfo.UserName = "";
            this.process1.SynchronizingObject = this;
            // 
            // process2
            // 
            this.process2.StartInfo.Domain = "";
            this.process2.StartInfo.LoadUserProfile = false;
            this.process2.StartInfo.Password = null;
            this.process2.StartInfo.StandardErrorEncoding = null;
            this.process2.StartInfo.StandardOutputEncoding = null;
            this.process2.StartInfo.UserName = "";
            this.process2.SynchronizingObject = this;
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.Font = new System.Drawing.Font("MS UI Gothic", 9F);
            this.label4.ForeColor = System.Drawing.Color.White;
            this.label4.Location = new System.Drawing.Point(12, 292);
            this.label4.Name = "label4";
            this.label4.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.label4.Size = new System.Drawing.Size(74, 17);
            this.label4.TabIndex = 8;
            this.label4.Text = "2014.12.26";
            // 
            // Form1
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 12);
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.ClientSize = new System.Drawing.Size(292, 322);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Bold);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Asset Coordinator 6 Uninstaller";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main() 
		{
            //多重起動を防止する
            System.Threading.Mutex mutex = new System.Threading.Mutex(false, "AssetCoordinator6_Uninstall");

            // WaitOne with a zero timeout tests the named mutex without waiting and is true only
            // when no other running copy holds it.
            if (mutex.WaitOne(0, false))
            {
                // Application.Run blocks until the form closes or button4 calls Application.Exit;
                // the mutex is released only after that, so a second copy is refused for the whole
                // session.
                Application.Run(new Form1());
                mutex.ReleaseMutex();
            }
            else
            {
                // The second copy only shows this warning; it never acquired the mutex, so it does
                // not release it.
                string msg = "AssetCoordinator6_Uninstallerを複数起動することはできません。";
                MessageBox.Show(msg, "AssetCoordinator6_Uninstaller", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            // Close runs on both paths and frees this process's handle to the mutex.
            mutex.Close();
		}

        /// <summary>
        /// サービス,Webアプリケーション アンインストールボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button1_Click(object sender, System.EventArgs e)
        {
            // Two try blocks: the first removes the services and may stop part way, and the second
            // still runs afterward to delete files and run uninstallers, using whatever
            // tomcat5path holds by then.
            try
            {
                // Toggling flips each button, so with all three enabled they are all disabled
                // during the step. The finally block re-enables only button2 and button3, so
                // button1 stays disabled after one run.
                button1.Enabled = !button1.Enabled;
                button2.Enabled = !button2.Enabled;
                button3.Enabled = !button3.Enabled;

                //常に存在するレジストリキーパスで探索
                string ac6KeyPath = @"SOFTWARE\AC6";

                // CreateSubKey creates SOFTWARE\AC6 if it is absent, so ac6Key is not null here.
                // tomcat5path is null only when the value itself is missing.
                using (Microsoft.Win32.RegistryKey ac6Key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(ac6KeyPath))
                {
                    // A missing value gives null and falls back to the service's ImagePath; the
                    // value is used as a folder without a trailing backslash, since "\bin\" and
                    // the other names are appended to it.
                    tomcat5path = (string)ac6Key.GetValue("tomcat5path");
                    //値がなければサービスのImagePathから取得
                    if (tomcat5path == null)
                    {
                        string serviceKeyPath = @"SYSTEM\CurrentControlSet\Services\AssetCoordinator6";
                        // If the service key is absent, OpenSubKey returns null and the next line
                        // throws into the outer catch; the deletion section then sees a null
                        // tomcat5path, Directory.Exists(null) is false, and no folder is touched.
                        Microsoft.Win32.RegistryKey serviceKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(serviceKeyPath, true);
                        tomcat5path = (string)serviceKey.GetValue("ImagePath");
                        serviceKey.Close();

                        // The folder is cut out of ImagePath by fixed offsets. The first character
                        // is dropped, then 41 characters are removed starting 17 characters before
                        // the last double quote, counted in the original string. For example, with
                        // the last quote at index 60, the cut starts at index 43 of the shortened
                        // string and needs at least 84 characters there, or Remove throws into the
                        // outer catch.
                        int lastQuote = tomcat5path.LastIndexOf("\"");
                        //テストでbin下で実行する場合は、ずらす文字を34にして要テスト
                        lastQuote = lastQuote - 17;
                        tomcat5path = tomcat5path.Remove(0, 1);
                        tomcat5path = tomcat5path.Remove(lastQuote, 41);
                    }
                }

                // ac_service.bat gets the argument "remove", and WaitForExit makes it finish
                // before the update service is removed and before any file is deleted below.
                string strbin = tomcat5path + @"\bin\";
                process1.StartInfo.FileName = strbin + "ac_service.bat";
                process1.StartInfo.Arguments = " remove"; 
                process1.Start();
                process1.WaitForExit();
                try
                {
                    // Inner try: if the removal tool cannot be started, only its message is shown
                    // and the outer block carries on as if the first service was removed.
                    string strPath = tomcat5path + @"\webapps\acaddon\bin\";
                    // The file name is not a command line and takes no quotes; the argument is
                    // quoted because the install folder may contain spaces.
                    process2.StartInfo.FileName = strPath + @"instsrv.exe";
                    process2.StartInfo.Arguments = " /u \"" + strPath + @"ACUpdate.exe" + "\"";
                    process2.Start();
                    process2.WaitForExit();
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show(ex.Message + "\n[AssetCoordinatorアップデート]サービスが既にアンインストールされています。");
                }
                
            }
            catch(System.Exception ex1)
            {
                // Reached when the registry read, the path cut or the batch file fails; execution
                // still continues into the file and uninstaller section below.
                MessageBox.Show(ex1.Message + "\n[AssetCoordinator6]サービスが既にアンインストールされています。");
            }
            
            //以下、コンテンツの処理を追加
            try
            {
                // Only the listed subfolders and files are deleted, so anything else in the
                // install folder survives. The read-only pass over the whole tree comes first so
                // that the recursive deletes do not stop on read-only files.
                if (System.IO.Directory.Exists(tomcat5path))
                {
                    System.IO.DirectoryInfo d1 = new System.IO.DirectoryInfo(tomcat5path);
                    RemoveReadonlyAttribute(d1);

                    string path1 = tomcat5path + @"\bin";
                    if (System.IO.Directory.Exists(path1))
                    {
                        System.IO.Directory.Delete(path1, true);
                    }
                    string path2 = tomcat5path + @"\common";
                    if (System.IO.Directory.Exists(path2))
                    {
                        System.IO.Directory.Delete(path2, true);
                    }
                    string path3 = tomcat5path + @"\conf";
                    if (System.IO.Directory.Exists(path3))
                    {
                        System.IO.Directory.Delete(path3, true);
                    }
                    string path4 = tomcat5path + @"\logs";
                    if (System.IO.Directory.Exists(path4))
                    {
                        System.IO.Directory.Delete(path4, true);
                    }
                    string path6 = tomcat5path + @"\server";
                    if (System.IO.Directory.Exists(path6))
                    {
                        System.IO.Directory.Delete(path6, true);
                    }
                    string path7 = tomcat5path + @"\shared";
                    if (System.IO.Directory.Exists(path7))
                    {
                        System.IO.Directory.Delete(path7, true);
                    }
                    string path8 = tomcat5path + @"\temp";
                    if (System.IO.Directory.Exists(path8))
                    {
                        System.IO.Directory.Delete(path8, true);
                    }
                    string path9 = tomcat5path + @"\webapps";
                    if (System.IO.Directory.Exists(path9))
                    {
                        System.IO.Directory.Delete(path9, true);
                    }
                    string path10 = tomcat5path + @"\work";
                    if (System.IO.Directory.Exists(path10))
                    {
                        System.IO.Directory.Delete(path10, true);
                    }
                    string path11 = tomcat5path + @"\LICENSE";
                    if (System.IO.File.Exists(path11))
                    {
                        System.IO.File.Delete(path11);
                    }
                    string path12 = tomcat5path + @"\NOTICE";
                    if (System.IO.File.Exists(path12))
                    {
                        System.IO.File.Delete(path12);
                    }
                    string path13 = tomcat5path + @"\RELEASE-NOTES";
                    if (System.IO.File.Exists(path13))
                    {
                        System.IO.File.Delete(path13);
                    }
                    string path14 = tomcat5path + @"\RUNNING.txt";
                    if (System.IO.File.Exists(path14))
                    {
                        System.IO.File.Delete(path14);
                    }

                    // The install folder itself is removed only when nothing is left in it; Delete
                    // with false would throw on a non-empty folder, so extra content and the
                    // folder stay.
                    string[] files = System.IO.Directory.GetFileSystemEntries(tomcat5path);
                    if (files.Length == 0)
                    {
                        System.IO.Directory.Delete(tomcat5path, false);
                    }
                }


                //ここは、.msiでインストールした場合と、exeでインストールした場合の両方のケースを実装
                string keyPath1 = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8B88080F-EC75-4AC5-8A55-D000FFFE37F9}";
                // The first Uninstall key is looked up in this process's registry view. When it is
                // absent, a second key is read through getRegQueryValueEx in the 64-bit view, and
                // a null result from either skips that uninstaller.
                RegistryKey key1 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath1);
                string productUninstallString = null;

                if (key1 == null)
                {
                    string keyPath2 = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{65DD13A6-D09C-45D8-BB1D-60C775C050BD}";
                    //64bit側のレジストリの値を確認する
                    productUninstallString = getRegQueryValueEx(keyPath2, "UninstallString");

                }
                else
                {
                    productUninstallString = (string)key1.GetValue("UninstallString");
                    key1.Close();
                }

                if (productUninstallString != null)
                {
                    // The registry command line runs under the command interpreter named by
                    // ComSpec with /c, so its quotes and switches are parsed as typed. Standard
                    // output is read to the end before WaitForExit so the child cannot block on a
                    // full pipe.
                    System.Diagnostics.ProcessStartInfo psI = new System.Diagnostics.ProcessStartInfo();
                    psI.FileName = System.Environment.GetEnvironmentVariable("ComSpec");
                    psI.RedirectStandardInput = false;
                    psI.RedirectStandardOutput = true;
                    psI.UseShellExecute = false;
                    psI.CreateNoWindow = true;
                    psI.Arguments = "/c " + productUninstallString;
                    // プロセスの作成
                    System.Diagnostics.Process p = System.Diagnostics.Process.Start(psI);
                    //// 実行結果を読み捨てる
                    p.StandardOutput.ReadToEnd();
                    p.WaitForExit();// プロセス終了まで待機
                    p.Close();
                }

                //コネクタ用Uninstaller
                string connectorUninstallString = null;

                // The connector's uninstaller uses the same lookup order: the key in this
                // process's view first, then a second key in the 64-bit view.
                string keyPath3 = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{29935E66-92EA-4601-8602-58BDF54A92B3}";
                RegistryKey key2 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath3);
                if (key2 == null)
                {
                    string keyPath4 = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D51778A6-D0A3-4BFF-9003-4AA27C0CB7D9}";
                    //64bit側のレジストリの値を確認する
                    connectorUninstallString = getRegQueryValueEx(keyPath4, "UninstallString");

                }
                else
                {
                    connectorUninstallString = (string)key2.GetValue("UninstallString");
                    key2.Close();
                }

                // Same launch pattern as the product uninstaller; this one starts only after the
                // previous uninstaller has exited.
                if (connectorUninstallString != null)
                {
                    System.Diagnostics.ProcessStartInfo psI = new System.Diagnostics.ProcessStartInfo();
                    psI.FileName = System.Environment.GetEnvironmentVariable("ComSpec");
                    psI.RedirectStandardInput = false;
                    psI.RedirectStandardOutput = true;
                    psI.UseShellExecute = false;
                    psI.CreateNoWindow = true;
                    psI.Arguments = "/c " + connectorUninstallString;
                    // プロセスの作成
                    System.Diagnostics.Process p = System.Diagnostics.Process.Start(psI);
                    //// 実行結果を読み捨てる
                    p.StandardOutput.ReadToEnd();
                    p.WaitForExit();// プロセス終了まで待機
                    p.Close();
                }

                // Shown whenever this block finishes, even when both uninstall strings were null
                // and nothing was run.
                MessageBox.Show("AssetCoordinator サービス/コンテンツ アンインストール完了しました。", "アンインストール完了");
            }
            catch (System.Exception ex2)
            {
                // Any exception here, for example a file in use during a delete, skips all
                // remaining deletes and uninstallers.
                MessageBox.Show(ex2.Message + "\n[AssetCoordinator6]コンテンツが既にアンインストールされています。");
                
            }
            finally
            {
                // Runs on every path, so steps 2 and 3 can be chosen after step 1 whatever
                // happened.
                button2.Enabled = true;
                button3.Enabled = true;
            }
        }

        /// <summary>
        /// AC6保守ツールアンインストールボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button2_Click(object sender, System.EventArgs e)
        {
            //言語環境用にバージョンが指定されず、有効の名前で検索する場合
            try
            {
                // Only button2 and button3 are toggled here; button1 keeps its current state
                // during step 2.
                button2.Enabled = !button2.Enabled;
                button3.Enabled = !button3.Enabled;

                string keyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";

                string[] subkeys;
                maintenanceUninstallString = null;

                // Every subkey under Uninstall is opened and its DisplayName is compared with two
                // spellings; entries without a DisplayName read as null and never match.
                using (RegistryKey keyU = Registry.LocalMachine.CreateSubKey(keyPath))
                {
                    subkeys = keyU.GetSubKeyNames();

                    Microsoft.Win32.RegistryKey maintenanceKey = null;

                    foreach (string item in subkeys)
                    {
                        string fullPath = (keyPath + item);

                        RegistryKey keyS = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(fullPath);
                        string nameS = (string)keyS.GetValue("DisplayName");

                        if (nameS == "Asset Coordinator 6 Maintenance Tool" || nameS == "Asset Coordinator 6 MaintenanceTool")
                        {
                            // maintenanceUninstallString is cleared at each click, so a value found by
                            // an earlier click is not run again when nothing matches on a later one.
                            maintenanceUninstallString = (string)keyS.GetValue("UninstallString");

                            // The matching key stays open in maintenanceKey so it can be read
                            // again after the uninstaller ends; if several entries match, the last
                            // one supplies the uninstall string.
                            maintenanceKey = keyS;

                        }
                        // Each key that is not the current match is closed inside the loop.
                        if (keyS != maintenanceKey) keyS.Close();
                    }
                    // This assumes the form "MsiExec.exe /I{GUID}". Index 11 is the space, 12 is
                    // "/", and 13 is the switch letter, for example "I". A string shorter than 14
                    // characters or a null maintenanceUninstallString throws, which ends in the
                    // "already uninstalled" message.
                    string uninstallSwitch = maintenanceUninstallString.Substring(13, 1);

                    // A /X command is left as it is, /I is rewritten to /X, and any other letter
                    // runs unchanged. For example, "MsiExec.exe /I{...}" becomes "MsiExec.exe
                    // /X{...}".
                    if (uninstallSwitch != "X")
                    {
                        if (uninstallSwitch == "I")
                        {
                            maintenanceUninstallString = maintenanceUninstallString.Replace("/I{", "/X{");
                        }
                    }

                    // Launched and waited for like the step-1 uninstallers, so the check below
                    // reads the registry after the uninstaller has finished.
                    System.Diagnostics.ProcessStartInfo psI = new System.Diagnostics.ProcessStartInfo();
                    psI.FileName = System.Environment.GetEnvironmentVariable("ComSpec");
                    psI.RedirectStandardInput = false;
                    psI.RedirectStandardOutput = true;
                    psI.UseShellExecute = false;
                    psI.CreateNoWindow = true;
                    psI.Arguments = "/c " + maintenanceUninstallString;
                    // プロセスの作成
                    System.Diagnostics.Process p = System.Diagnostics.Process.Start(psI);
                    //// 実行結果を読み捨てる
                    p.StandardOutput.ReadToEnd();
                    p.WaitForExit();// プロセス終了まで待機
                    p.Close();


                    // The entry is read again through the still-open key. A null value means the
                    // uninstaller removed it, so success is reported; a remaining value re-enables
                    // button2 for another try.
                    string uninstallStringLeft = ((string)maintenanceKey.GetValue("UninstallString"));
                    maintenanceKey.Close();

                    if (uninstallStringLeft == null)
                    {

                        MessageBox.Show("Asset Coordinator 6 Maintenance Tool のアンインストール完了しました。", "アンインストール完了");
                    }
                    else
                    {
                        button2.Enabled = true;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // After this message button2 stays disabled, because the finally block re-enables
                // only button3.
                MessageBox.Show(ex.Message + "\n[Asset Coordinator 6 Maintenance Tool]は既にアンインストールされています。");
            }
            finally
            {
                // button3 is re-enabled on every path; button2 only by the retry branch above.
                button3.Enabled = true;
            }
        }


        /// <summary>
        /// SQLServerアンインストールボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button3_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Only a No answer stops the step; Yes continues.
                DialogResult result = MessageBox.Show("SQL Server 2008 R2 Expressのアンインストールを開始します。よろしいですか。", "アンインストール確認",
                    MessageBoxButtons.YesNo);

                if (result != DialogResult.No)
                {

                    // Only button3 is toggled; it is switched back on only when the uninstall
                    // entry is still present after the uninstaller exits.
                    button3.Enabled = !button3.Enabled;

                    //****************** SQL ServerのSetupのパスを指定 ****************************
                    string sqlSetupKeyPath = @"SOFTWARE\Microsoft\Microsoft SQL Server\MSSQL10_50.MSSQLSERVER\Setup";
                    string sqlUninstallKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Microsoft SQL Server 2008 R2";
                    string strSqlPath = null;
                    string uninstallstring = null;
                    // On a 64-bit system both values are read through getRegQueryValueEx in the
                    // 64-bit view; otherwise they are read through the .NET registry classes.
                    bool is64bit = Is64bitOS();


                    // CreateSubKey opens the setup key writable and creates it when absent. KeySql
                    // stays open for the check after the uninstaller and is closed on each normal
                    // path below.
                    RegistryKey KeySql = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(sqlSetupKeyPath);

                    if (is64bit)
                    {
                        strSqlPath = getRegQueryValueEx(sqlSetupKeyPath, "SqlProgramDir");
                        //アンインストール
                        uninstallstring = getRegQueryValueEx(sqlUninstallKeyPath, "UninstallString");
                    }
                    else
                    {
                        //任意のフォルダ指定
                        if (KeySql != null)
                        {
                            strSqlPath = (string)KeySql.GetValue("SqlProgramDir");
                        }

                        //アンインストールプログラムパスを取得
                        RegistryKey sqlUninstallKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(sqlUninstallKeyPath);
                        if (sqlUninstallKey != null)
                        {
                            uninstallstring = (string)sqlUninstallKey.GetValue("UninstallString");
                            sqlUninstallKey.Close();
                        }
                    }

                    // A null uninstall command ends the step with a message, and button3 stays
                    // disabled.
                    if (uninstallstring == null)
                    {
                        MessageBox.Show("既にSQL Serverがアンインストールされているか、値が不正でアンインストールできませんでした。", "SQL Server アンインストール");
                        if (KeySql != null)
                        {
                            KeySql.Close();
                        }
                    }
                    else
                    {

                        // The uninstaller runs synchronously; its output is read and dropped
                        // before the wait.
                        System.Diagnostics.ProcessStartInfo psI = new System.Diagnostics.ProcessStartInfo();
                        psI.FileName = System.Environment.GetEnvironmentVariable("ComSpec");
                        psI.RedirectStandardInput = false;
                        psI.RedirectStandardOutput = true;
                        psI.UseShellExecute = false;
                        psI.CreateNoWindow = true;
                        psI.Arguments = "/c " + uninstallstring;
                        // プロセスの作成
                        System.Diagnostics.Process p = System.Diagnostics.Process.Start(psI);
                        //// 実行結果を読み捨てる
                        p.StandardOutput.ReadToEnd();
                        p.WaitForExit();// プロセス終了まで待機
                        p.Close();

                        string uninstallStringLeft = null;

                        // Success is judged by whether UninstallString can still be read from the
                        // setup key. If present, button3 is re-enabled for a retry; if absent, the
                        // step goes on to the client library and the cleanup.
                        if (is64bit)
                        {
                            uninstallStringLeft = getRegQueryValueEx(sqlSetupKeyPath, "UninstallString");
                            KeySql.Close();
                        }
                        else 
                        {
                            uninstallStringLeft = ((string)KeySql.GetValue("UninstallString"));
                            KeySql.Close();
                        }

                        if (uninstallStringLeft != null)
                        {
                            button3.Enabled = true;
                        }
                        else
                        {

                            //****************** 初期化処理 *******************
                            string message = "引き続き、SQL Server 2008 R2 Native Client をアンインストールします。";
                            string caption = "アンインストール";
                            MessageBox.Show(message, caption);
                            string nativeClientKeyPath = string.Empty;
                            string nativeClientUninstallString = null;

                            // Each bitness has its own key for the client library's uninstall
                            // entry. On a 32-bit system a missing key makes OpenSubKey return null
                            // and the next call throw, so the step ends in the catch before the
                            // registry and folder cleanup.
                            if (is64bit)
                            {
                                nativeClientKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D186FB22-A57C-4B93-880A-D1A11090E996}";
                                //アンインストール
                                nativeClientUninstallString = getRegQueryValueEx(nativeClientKeyPath, "UninstallString");
                            }
                            else
                            {
                                nativeClientKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CE213242-2C17-4E62-9802-78C2DA800276}";
                                RegistryKey nativeClientKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(nativeClientKeyPath);
                                nativeClientUninstallString = (string)nativeClientKey.GetValue("UninstallString");
                                nativeClientKey.Close();
                            }


                            // A null command skips only this uninstaller; the cleanup below still
                            // runs.
                            if (nativeClientUninstallString != null)
                            {
                                System.Diagnostics.ProcessStartInfo psI1 = new System.Diagnostics.ProcessStartInfo();
                                psI1.FileName = System.Environment.GetEnvironmentVariable("ComSpec");
                                psI1.RedirectStandardInput = false;
                                psI1.RedirectStandardOutput = true;
                                psI1.UseShellExecute = false;
                                psI1.CreateNoWindow = true;
                                psI1.Arguments = "/c " + nativeClientUninstallString;
                                // プロセスの作成
                                System.Diagnostics.Process p1 = System.Diagnostics.Process.Start(psI1);
                                //// 実行結果を読み捨てる
                                p1.StandardOutput.ReadToEnd();
                                p1.WaitForExit();// プロセス終了まで待機
                                p1.Close();
                            }

                            //レジストリ削除
                            using (RegistryKey keyA = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft"))
                            {
                                // Each key is created before DeleteSubKeyTree because
                                // DeleteSubKeyTree(string) throws when the subkey is absent;
                                // creating it first lets all four deletions run whether or not the
                                // key still exists.
                                keyA.CreateSubKey("MSSQLServer");
                                keyA.DeleteSubKeyTree("MSSQLServer");
                                keyA.Close();
                            }
                            using (RegistryKey keyB = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft"))
                            {
                                keyB.CreateSubKey("MS SQL Server");
                                keyB.DeleteSubKeyTree("MS SQL Server");
                                keyB.Close();
                            }
                            // The same create-then-delete pattern is applied to two keys under
                            // CurrentControlSet\Services.
                            using (RegistryKey keyC = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services"))
                            {
                                keyC.CreateSubKey("MSSQLServer");
                                keyC.DeleteSubKeyTree("MSSQLServer");
                                keyC.Close();
                            }
                            using (RegistryKey keyD = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services"))
                            {
                                keyD.CreateSubKey("SQLServerAgent");
                                keyD.DeleteSubKeyTree("SQLServerAgent");
                                keyD.Close();
                            }


                            ////***************** SQLのDATAフォルダを削除*****************

                            string strPath = strSqlPath + @"\MSSQL10_50.MSSQLSERVER";
                            //添付ファイル他格納フォルダ削除
                            string strPath1 = strPath + @"\MSSQL\DATA";


                            // DATA is removed before its parent instance folder. Each folder has
                            // its read-only attributes cleared first so that the recursive delete
                            // can go through. Without SqlProgramDir nothing is deleted, since the
                            // paths would then start at the root of the drive.
                            if (strSqlPath != null && System.IO.Directory.Exists(strPath1))
                            {
                                System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(strPath1);
                                RemoveReadonlyAttribute(d);
                                System.IO.Directory.Delete(strPath1, true);
                            }
                            if (strSqlPath != null && System.IO.Directory.Exists(strPath))
                            {
                                System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(strPath);
                                RemoveReadonlyAttribute(d);
                                System.IO.Directory.Delete(strPath, true);
                            }

                            //***** エディションアップ対応 *****
                            string sqlexplus = strSqlPath + @"\MSSQL";
                            // A second folder layout directly under SqlProgramDir is removed the
                            // same way: the data folder first, then its parent.
                            string sqlPlus = sqlexplus + @"\DATA";

                            if (strSqlPath != null && System.IO.Directory.Exists(sqlPlus))
                            {
                                System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(sqlPlus);
                                RemoveReadonlyAttribute(d);
                                System.IO.Directory.Delete(sqlPlus, true); // true は サブ フォルダを全て削除
                            }
                            if (strSqlPath != null && System.IO.Directory.Exists(sqlexplus))
                            {
                                System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(sqlexplus);
                                RemoveReadonlyAttribute(d);
                                System.IO.Directory.Delete(sqlexplus, true); // true は サブ フォルダを全て削除
                            }

                            // This completion message appears only on this path, after the
                            // registry and folder cleanup.
                            message = "SQL Server 2008 R2 Expressのアンインストールが完了しました。";
                            caption = "アンインストール完了";
                            MessageBox.Show(message, caption);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure in the step lands here; button3 stays disabled if the failure came
                // after the toggle.
                MessageBox.Show(ex.Message + "\n[SQL Server 2008 R2 Express]は既にアンインストールされています。");
            }
        }

        /// <summary>
        /// CLOSEボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button4_Click(object sender, System.EventArgs e)
        {
            // Exit closes the form, so Application.Run in Main returns and the mutex is released.
            System.Windows.Forms.Application.Exit();
        }

        #region check_registory
        //Form1読み込み時イベント
        private void Form1_Load(object sender, System.EventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// 64bit確認用
        /// </summary>
        /// <returns></returns>
        public static bool Is64bitOS()
        {

            bool is64bit = false;

            // Reads PROCESSOR_ARCHITECTURE from the machine environment key, not from the process
            // environment. A missing value or "x86" gives false, and any other value, such as
            // "AMD64", gives true.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(
                @"System\CurrentControlSet\Control\Session Manager\Environment");

            string architecture = (string)key.GetValue("PROCESSOR_ARCHITECTURE");

            if (architecture == null || architecture == "x86")
                is64bit =  false;
            else
                is64bit =  true;


            key.Close();

            return is64bit;

        }


        /// <summary>
        /// HKEY_LOCAL_MACHINE配下の指定したキーの文字列値を64bitビューで取得する
        /// </summary>
        public static string getRegQueryValueEx(string keyPath, string valueName)
        {

            UIntPtr hKey;
            string value = null;
            // レジストリキーを開く
            if (RegOpenKeyEx(HKEY_LOCAL_MACHINE, keyPath, 0x0000, 131353, out hKey) == 0)
            {

                // bufferSize is counted in bytes while the StringBuilder holds 1024 characters; a
                // value longer than the stated byte count does not fit, the query returns a
                // non-zero code, and null is returned.
                uint bufferSize = 1024;

                uint type;

                System.Text.StringBuilder lpData = new System.Text.StringBuilder(1024);

                // Any non-zero result, such as a missing value, leaves value null; the returned
                // type is received but not checked.
                if (RegQueryValueEx(hKey, valueName, 0, out type, lpData, ref bufferSize) == 0)
                {
                    value = lpData.ToString();
                }

                // キーを閉じる
                RegCloseKey(hKey);
            }
            // null means the key could not be opened or the value could not be read; the callers
            // skip the related uninstaller, folder delete or step on null.
            return value;
        }

    }
}
