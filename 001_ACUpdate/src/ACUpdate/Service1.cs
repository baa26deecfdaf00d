/*
 * Windows service that polls for an encrypted update request and processes it in steps. It parses
 * the request, checks the installed product version and verifies the supplied account with
 * LogonUser. It then extracts the add-on zip and runs the installer from it. All of this work runs
 * on one background thread started by OnStart, and run sets the static path fields once for the
 * helpers to read. A failed step deletes the request file and the zip, writes a message to the
 * result file through ResultWrite and returns to polling. ProjectInstaller registers the service
 * to start automatically as LocalSystem.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceProcess;
using System.Configuration.Install;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Ionic.Zip;

namespace ACUpdate
{
    public class Service1 : System.ServiceProcess.ServiceBase
    {
        /// <summary>
        /// These paths are relative to AcAddonPath and are joined by plain concatenation, so the
        /// leading backslash is required.
        /// </summary>
        private const string ACUpdateTxtPath = @"\acaddon\WEB-INF\classes\AcUpdate.txt";
        private const string ACVersionTxtPath = @"\AssetCoordinator\log\version.txt";
        private const string UpdateResultTxtPath = @"\acaddon\WEB-INF\data\ACUpdateResult.txt";
        private const string msg_err_not_ac = "Asset Coordinator 6 がインストールされていません。";
        private const string msg_err_version = "ご使用中のAsset Coordinatorは対象外のバージョンです。";
        private const string msg_err_exists = "既にアドオンが適用済みです。";
        private const string msg_err_add = "Asset Coordinator アドオン適用のインストールに失敗しました。\r\n";
        private const string add_err_msg1 = "ACアドオン情報ファイルがありません。";
        private const string add_err_msg2 = "Asset Coordinator バージョンファイルがありません。";
        private const string add_err_msg3 = "ユーザーアカウントの認証に失敗しました。";
        private const string add_err_msg4 = "ユーザーアカウントの認証処理　例外発生";
        private const string add_err_msg5 = "ACアドオンモジュール 解凍失敗";
        private const string add_err_msg6 = "Asset Coordinator 6 アドオン インストール起動失敗";

        private System.Threading.Thread serviceThread;

        /// <summary>
        /// Shared by the worker thread and every helper. The constructor sets its Source before
        /// OnStart can run.
        /// </summary>
        private static EventLog eventLog = new EventLog();

        /// <summary>
        /// Assigned once at the top of run, before the polling loop. The helpers that use these
        /// paths depend on run having set them first.
        /// </summary>
        private static string AcAddonPath;
        private static string AcUpdateTXT;
        private static string AcVersionTXT;
        private static string UpdateResultTXT;

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // サービスの実行を停止するためには false に設定します。
        // このプロパティの値は、サービスが停止されると true に設定されます。
        private volatile bool serviceStop = false;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "Service1";
        }
        public Service1()
        {
            // この呼び出しは、コンポーネント デザイナで必要です。
            InitializeComponent();

            // イベントログの初期化
            this.AutoLog = false;
            // Creating an event source requires administrative rights, which the LocalSystem
            // account set by ProjectInstaller has. Entries go to the AssetCoordinatorUpdate log.
            if (!EventLog.SourceExists("ACUpdateSource"))
            {
                EventLog.CreateEventSource("ACUpdateSource", "AssetCoordinatorUpdate");
            }
            eventLog.Source = "ACUpdateSource";

        }

        // 外部により開始されると Main スレッドから実行されます。
        // OnStart メソッドは、このメソッドがリターンする前に
        // 終了する必要があります。
        protected override void OnStart(string[] args)
        {
            // マルチスレッド処理後、Onstartからリターンする必要があるため、マルチスレッド
            // Onstartで何か処理がある場合＝CPU負荷がかかると、リトライするようになっている
            this.serviceThread = new System.Threading.Thread(new System.Threading.ThreadStart(run));
            // The polling loop never returns, so it runs on its own thread and OnStart returns at
            // once.
            this.serviceThread.Start();
        }


        private void run()
        {

            eventLog.WriteEntry( "--- Asset Coordinatorアップデートサービスが開始されました。---" );

            // The two GetDirectoryName calls climb two levels. For example, a StartupPath of
            // D:\App\tools\svc gives D:\App, so the request file is
            // D:\App\acaddon\WEB-INF\classes\AcUpdate.txt.
            AcAddonPath = Path.GetDirectoryName(Path.GetDirectoryName(Application.StartupPath));
            if (AcAddonPath == null || AcAddonPath == "")
            {
                eventLog.WriteEntry(
                    "Run(): ERROR 終了 (Application.StartupPath)パス取得エラー",
                    EventLogEntryType.Error);
            }

            AcUpdateTXT = AcAddonPath + ACUpdateTxtPath;
            eventLog.WriteEntry("Run(): ACアドオン情報ファイルパス(AcUpdateTXT)=" + AcUpdateTXT);

            AcVersionTXT = AcAddonPath + ACVersionTxtPath;
            eventLog.WriteEntry("Run(): ACバージョン情報ファイルパス(AcVersionTXT)=" + AcVersionTXT);

            UpdateResultTXT = AcAddonPath + UpdateResultTxtPath;
            eventLog.WriteEntry("Run(): ACアドオン実行結果ファイルパス(UpdateResultTXT)=" + UpdateResultTXT);
            // An idle pass takes about 15 seconds: the 5-second wait plus 10 more when no request
            // file exists. A handled request ends with a 10-second wait.
            while (true)
            {
                // 間隔をあけて実行
                Thread.Sleep(5000);

                // Returns the request file path when the file exists and null otherwise; the
                // caller only tests the result for null.
                string execTargetAcAddonExe = getExecuteAcAddonName();
                if (execTargetAcAddonExe == null)
                {
                    Thread.Sleep(10000);
                    continue;
                }
                eventLog.WriteEntry("Run(): 要求 AcUpdate.TXT ファイルあり");

                //処理待ち
                Thread.Sleep(1000);

                // Each ResultWriteFile call replaces the result file, so it holds only the latest
                // message.
                ResultWrite rWrite = new ResultWrite();

                ACUpFileCtrl oACUpF = new ACUpFileCtrl();
                string fsKind;
                string fsDt;
                string fsServer;
                string fsPort;
                string fsDomain;
                string fsUser;
                string fsPassword;
                string fsACVer;
                string fsACAddonZip;
                string fsACAddonZipExtractDir;
                string fsACAddonExePath;
                // On false the out values are still assigned, so fsACAddonZip may be empty. The
                // zip path is then just AcAddonPath, a directory, which File.Exists reports as
                // absent, so ACAddonDeleteFile returns true.
                if (!oACUpF.readACUpFile(AcUpdateTXT, out fsKind, out fsDt, out fsServer, out fsPort,
                    out fsDomain, out fsUser, out fsPassword, out fsACVer, out fsACAddonZip, out fsACAddonZipExtractDir, out fsACAddonExePath))
                {
                    eventLog.WriteEntry("oACUpF.readACUpFile() AcUpdateTXT 読み込み失敗", EventLogEntryType.Error);
                    bool ec;
                    ec = ACAddonDeleteFile(AcUpdateTXT);
                    if (ec == false)
                    {
                        eventLog.WriteEntry("AcUpdateTXT 削除失敗=" + AcUpdateTXT, EventLogEntryType.Error);
                    }
                    // ザジップ
                    ec = ACAddonDeleteFile(AcAddonPath + fsACAddonZip);
                    if (ec == false)
                    {
                        eventLog.WriteEntry("ACAddonZip 削除失敗=" + AcAddonPath + fsACAddonZip, EventLogEntryType.Error);
                    }
                    rWrite.ResultWriteFile(UpdateResultTXT, msg_err_add + add_err_msg1);
                    continue;
                }
                eventLog.WriteEntry("-----test-----", EventLogEntryType.Error);            
                eventLog.WriteEntry(fsACVer, EventLogEntryType.Error);

                // Captured before the server fallback further down. The installer therefore
                // receives the domain as given, possibly empty, while LogonUserA may receive the
                // server name in its place.
                string domainName = fsDomain;

                // Checked separately so that a missing file gets its own message. Otherwise getver
                // would return false and the request would be reported as a version error.
                if (!File.Exists((AcVersionTXT)))
                {
                    eventLog.WriteEntry("Run(): AC バージョンファイルがありません。", EventLogEntryType.Error);

                    bool ec;
                    ec = ACAddonDeleteFile(AcUpdateTXT);
                    if (ec == false)
                    {
                        eventLog.WriteEntry("AcUpdateTXT 削除失敗=" + AcUpdateTXT, EventLogEntryType.Error);
                    }
                    // ザジップ
                    ec = ACAddonDeleteFile(AcAddonPath + fsACAddonZip);
                    if (ec == false)
                    {
                        eventLog.WriteEntry("ACAddonZip 削除失敗=" + AcAddonPath + fsACAddonZip, EventLogEntryType.Error);
                    }
                    rWrite.ResultWriteFile(UpdateResultTXT, msg_err_add + add_err_msg2);

                    continue;
                }


                // AC バージョンチェック
                ACVersionChk oACvchk = new ACVersionChk();
                string AcVersion = "";
                // AcVersion is read only for the equality test below; GetAndChkACVer reads the
                // file again on its own.
                oACvchk.getver(AcVersionTXT, ref AcVersion);

                // The requested add-on version is the upper bound. An installed version above
                // 5.99.99 and below fsACVer gives 0 and proceeds; one at or above fsACVer gives 1.
                int ret = oACvchk.GetAndChkACVer(AcVersionTXT, "5.99.99", fsACVer);
                if (ret != 0)
                {
                    // This is the only place that writes a non-error value to the result file: the
                    // bare version string, written when the installed version already equals the
                    // requested one.
                    if (AcVersion == fsACVer)
                    {
                        rWrite.ResultWriteFile(UpdateResultTXT, fsACVer);
                    }
                    else
                    {
                        if (ret < 0)
                        {
                            eventLog.WriteEntry("Run(): ACのバージョンは、6 より前のバージョンです。", EventLogEntryType.Error);
                            rWrite.ResultWriteFile(UpdateResultTXT, msg_err_version);
                        }
                        else if (ret > 0)
                        {
                            eventLog.WriteEntry("Run(): AC アドオンは既に適用済みです。", EventLogEntryType.Error);
                            rWrite.ResultWriteFile(UpdateResultTXT, msg_err_exists);
                        }
                    }
                    // Every outcome of this branch removes the request file, so the request is not
                    // picked up again.
                    bool ec = ACAddonDeleteFile(AcAddonPath + fsACAddonZip);
                    if (ec == false)
                    {
                        eventLog.WriteEntry("ACAddonZip 削除失敗=" + AcAddonPath + fsACAddonZip, EventLogEntryType.Error);
                    }
                    ec = ACAddonDeleteFile(AcUpdateTXT);
                    if (ec == false)
                    {
                        eventLog.WriteEntry("再起動後の削除 AcUpdateTXT 削除失敗=" + AcUpdateTXT, EventLogEntryType.Error);
                    }
                    continue;
                }


                // ユーザーアカウントチェック
                System.IntPtr Token = System.IntPtr.Zero;
                string strErrMsg = "";
                uint LOGON32_LOGON_INTERACTIVE = 3; //Logon32LogonInteractive;
                uint LOGON32_PROVIDER_DEFAULT = 0; //Logon32ProviderDefault;
                try
                {
                    // With a blank domain, LogonUserA validates the account against the server
                    // field instead.
                    if (fsDomain == "") fsDomain = fsServer;
                    // Uses logon type 3 (interactive) with the default provider. The token is
                    // closed right after and not used, so the call serves only to verify the
                    // credentials. ret is reused here, and zero means failure.
                    ret = CommUtility01.APIHandle.LogonUserA(fsUser, fsDomain, fsPassword, LOGON32_LOGON_INTERACTIVE, LOGON32_PROVIDER_DEFAULT, ref Token);
                    if (ret == 0)
                    {
                        uint dwRet;
                        // This returns the call's error code because the import declares
                        // SetLastError = true.
                        dwRet = (uint)System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                        strErrMsg = "ユーザー認証に失敗 RTN=" + ret + " エラー番号=" + dwRet +
                            " ユーザ名=[" + fsUser + "] ドメイン名=[" + fsDomain + "]";
                        eventLog.WriteEntry(strErrMsg, EventLogEntryType.Error);

                        bool ec = ACAddonDeleteFile(AcUpdateTXT);
                        if (ec == false)
                        {
                            eventLog.WriteEntry("AcUpdateTXT 削除失敗=" + AcUpdateTXT, EventLogEntryType.Error);
                        }
                        // ザジップ
                        ec = ACAddonDeleteFile(AcAddonPath + fsACAddonZip);
                        if (ec == false)
                        {
                            eventLog.WriteEntry("ACAddonZip 削除失敗=" + AcAddonPath + fsACAddonZip, EventLogEntryType.Error);
                        }
                        rWrite.ResultWriteFile(UpdateResultTXT, msg_err_add + add_err_msg3);
                        continue;
                    }

                    strErrMsg = "ユーザー認証に成功 ユーザ名=[" + fsUser + "] ドメイン名=[" + fsDomain + "]";
                    eventLog.WriteEntry(strErrMsg);

                    if (Token != System.IntPtr.Zero)
                    {
                        int ret2 = CommUtility01.APIHandle.CloseHandle(Token);
                        if (ret2 != 0)
                        {
                            eventLog.WriteEntry("ユーザー認証　Token Close成功");
                        }
                        Token = System.IntPtr.Zero;
                    }
                }
                catch
                {
                    // Reached if the native call or a step inside the try throws. The cleanup here
                    // does not check whether the deletes succeeded.
                    eventLog.WriteEntry("ユーザー認証時　例外エラー発生", EventLogEntryType.Error);
                    ACAddonDeleteFile(AcUpdateTXT);
                    ACAddonDeleteFile(AcAddonPath + fsACAddonZip);
                    rWrite.ResultWriteFile(UpdateResultTXT, msg_err_add + add_err_msg4);
                    continue;
                }

                // ZIP解凍
                if (!ExpandZipFile(AcAddonPath + fsACAddonZip, AcAddonPath + fsACAddonZipExtractDir))
                {
                    eventLog.WriteEntry("ExpandZipFile() 解凍失敗", EventLogEntryType.Error);
                    eventLog.WriteEntry("ExpandZipFile() ZIPFLE=" + AcAddonPath + fsACAddonZip, EventLogEntryType.Error);
                    eventLog.WriteEntry("ExpandZipFile() ExtractDirectory=" + AcAddonPath + fsACAddonZipExtractDir, EventLogEntryType.Error);

                    // 解凍失敗はここで acUpdate.txt をすてる
                    bool ec;
                    ec = ACAddonDeleteFile(AcUpdateTXT);
                    if (ec == false)
                    {
                        eventLog.WriteEntry("AcUpdateTXT 削除失敗=" + AcUpdateTXT, EventLogEntryType.Error);
                    }
                    // ザジップ
                    ec = ACAddonDeleteFile(AcAddonPath + fsACAddonZip);
                    if (ec == false)
                    {
                        eventLog.WriteEntry("ACAddonZip 削除失敗=" + AcAddonPath + fsACAddonZip, EventLogEntryType.Error);
                    }
                    rWrite.ResultWriteFile(UpdateResultTXT, msg_err_add + add_err_msg5);
                    continue;
                }

                Thread.Sleep(1000);

                eventLog.WriteEntry(AcAddonPath + fsACAddonExePath + " 実行 - user : [" + fsUser + "] , domain : [" + domainName + "]");
                // Passes domainName, not fsDomain, and the user and password as command-line
                // arguments. The call returns only after the installer exits.
                if (executeAddon(AcAddonPath + fsACAddonExePath, fsUser, fsPassword, domainName))
                {
                    eventLog.WriteEntry("Run() 起動成功");
                }
                else
                {
                    rWrite.ResultWriteFile(UpdateResultTXT, msg_err_add + add_err_msg6);
                }
				
                // The request file is not deleted on this path. On a later pass the version check
                // removes it once the installed version reaches fsACVer. Otherwise a later step
                // fails and removes it, at the latest extraction, because the zip is gone.
                bool ec2;
                ec2 = ACAddonDeleteFile(AcAddonPath + fsACAddonZip);
                if (ec2 == false)
                {
                    eventLog.WriteEntry("ACAddonZip 削除失敗=" + AcAddonPath + fsACAddonZip, EventLogEntryType.Error);
                }

                // Removes the extracted files after the installer exits; the returned flag is not
                // checked.
                ACAddonDeleteDirectory(AcAddonPath + fsACAddonZipExtractDir);

                Thread.Sleep(10000);

            }       
        }        

        // アドオンがあればアドオン名取得
        private string getExecuteAcAddonName()
        {
            string retStr = null;

            if (File.Exists((AcUpdateTXT)))
            {
                retStr = AcUpdateTXT;
            }
            return retStr;

        }

        // 空白や引用符を含む引数を引用符で囲む
        private static string QuoteArgument(string value)
        {
            // Values containing no space, tab or quote, including empty ones, are returned
            // unchanged. An empty domain therefore adds no argument at all, only a trailing space.
            if (string.IsNullOrEmpty(value) || value.IndexOfAny(new char[] { ' ', '\t', '"' }) < 0) return value;
            // Follows Windows command-line rules: backslashes before a quote are doubled and the
            // quote is escaped. Trailing backslashes are doubled so they do not escape the closing
            // quote. For example, C:\dir x\ becomes "C:\dir x\\", and a b"c becomes "a b\"c".
            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            escaped = Regex.Replace(escaped, @"(\\+)$", @"$1$1");
            return "\"" + escaped + "\"";
        }

        // アドオン起動処理
        private bool executeAddon(string acUpdateExe, string account, string pass, string domainName)
        {
            eventLog.WriteEntry("IN executeAddon()");
            try
            {

                eventLog.WriteEntry("executeAddon() ACアドオンインストーラー 起動前=" + acUpdateExe);
                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
                psi.FileName = acUpdateExe;
                // With no account, the installer starts without arguments.
                if (account != null && account.Length > 0)              
                {
                    eventLog.WriteEntry("Tomcat acount : " + account + " domain : " + domainName);
                    psi.Arguments = " " + QuoteArgument(account) + " " + QuoteArgument(pass) + " " + QuoteArgument(domainName);
                }
                psi.CreateNoWindow = true;
                psi.UseShellExecute = false;
                // Returns true once the process exits, whatever its exit code; only a failure to
                // start or wait reaches the catch.
                using (System.Diagnostics.Process p = System.Diagnostics.Process.Start(psi))
                {
                    p.WaitForExit();
                }
                eventLog.WriteEntry("executeAddon() ACアドオンインストーラー 起動&WAIT 終了");
            }
            catch (Exception ex)
            {
                eventLog.WriteEntry(ex.Message);
                eventLog.WriteEntry("executeAddon() catch エラー ACPatch.exe 起動エラー", EventLogEntryType.Error);
                eventLog.WriteEntry("OUT executeAddon() catch ERROR");
                return false;
            }
            eventLog.WriteEntry("OUT executeAddon()");
            return true;
        }

        // サービスの実行を停止します
        protected override void OnStop()
        {
            eventLog.WriteEntry("Asset Coordinatorアップデートサービスが停止されました。");
            serviceStop = true;
            // Abort raises ThreadAbortException in the worker thread, which ends the polling loop.
            this.serviceThread.Abort();
        }

        private bool ExpandZipFile(string zipPath, string expandDir)
        {
            eventLog.WriteEntry("IN ExpandZipFile()");
            eventLog.WriteEntry("zipPath,expandDir="+zipPath+","+expandDir);
            ZipFile zip = null;
            try
            {
                // Entry names are decoded as Shift_JIS. Existing files in the target are
                // overwritten silently, and any exception becomes false.
                zip = new ZipFile(zipPath, System.Text.Encoding.GetEncoding("Shift_JIS"));
                if (!Directory.Exists(expandDir))
                {
                    Directory.CreateDirectory(expandDir);
                }
                if (!File.Exists(zipPath))
                {
                    eventLog.WriteEntry("ExpandZipFile() ファイルがない .ZIP=" + zipPath, EventLogEntryType.Error);
                    eventLog.WriteEntry("OUT ExpandZipFile() ERROR");
                    zip.Dispose();
                    return false ;
                }
                zip.ExtractAll(expandDir, ExtractExistingFileAction.OverwriteSilently);
                zip.Dispose();
            }
            catch
            {
                if (zip != null) zip.Dispose();
                eventLog.WriteEntry("ExpandZipFile() 解凍失敗 解凍先=" + expandDir, EventLogEntryType.Error);
                eventLog.WriteEntry("OUT ExpandZipFile() ERROR");
                return false ;
            }
            eventLog.WriteEntry("OUT ExpandZipFile()");
            return true;
        }

        private bool ACAddonDeleteFile(String file)
        {
            eventLog.WriteEntry("IN ACAddonDeleteFile() file=" + file);
            // A file that is already gone counts as success. Otherwise deletion is tried up to 60
            // times, one second apart, so a locked file is retried for about a minute before false
            // is returned.
            if ( !File.Exists(file) ) return true;
            
            // 60秒ループを基準
            for (int retry = 0; retry < 60; retry++)
            {
                if (File.Exists(file))
                {
                    if (DeleteFile(file)) break ;// 成功したら抜け
                    System.Threading.Thread.Sleep(1000);
                }
                else
                {
                    break;
                }
            }
            eventLog.WriteEntry("OUT ACAddonDeleteFile() file=" + file);
            if (File.Exists(file)) return false;
            return true;
        }

        // ファイル削除
        // 強制的に削除できるなら削除する
        private Boolean DeleteFile(String file)
        {
            if (File.Exists(file))
            {
                // ReadOnly属性を解除
                FileAttributes attributes = File.GetAttributes(file);
                // File.Delete refuses read-only files, so the ReadOnly bit is cleared first. Other
                // delete errors are swallowed, and the result comes from checking whether the file
                // still exists.
                attributes &= ~FileAttributes.ReadOnly;
                File.SetAttributes(file, attributes);
                // ファイル削除
                try
                {
                    File.Delete(file);
                }
                catch
                {
                }
            }
            if (File.Exists(file))
            {
                // 削除できなかった
                return false;
            }
            return true;
        }

        private bool ACAddonDeleteDirectory(String DirectoryName)
        {
            eventLog.WriteEntry("IN ACAddonDeleteDirectory() DirectoryName=" + DirectoryName);
            // Uses the same retry scheme as ACAddonDeleteFile: up to 60 recursive delete attempts
            // one second apart, returning true once the directory is gone.
            if (!Directory.Exists(DirectoryName)) return true;

            DirectoryInfo dir = new DirectoryInfo(DirectoryName);
            // 60秒ループを基準
            for (int retry = 0; retry < 60; retry++)
            {
                DeleteDirectory(dir);
                if (Directory.Exists(DirectoryName))
                {
                    System.Threading.Thread.Sleep(1000);
                    continue;
                }
                else
                {
                    break;
                }
            }
            eventLog.WriteEntry("OUT ACAddonDeleteDirectory() Directory");
            if (Directory.Exists(DirectoryName))
            {
                return false;
            }
            return true;
        }

        // ディレクトリの中にあるファイルやディレクトリを全部削除。
        // 強制的に削除する。
        private static void DeleteDirectory(DirectoryInfo hDirectoryInfo)
        {
            // Clears read-only on files and handles subdirectories first, because a recursive
            // delete fails on read-only entries. Each child is deleted by its own call, so the
            // parent's Delete(true) removes only what remains.
            if (!hDirectoryInfo.Exists) return;

            // ファイル
            FileInfo[] hFileInfos = hDirectoryInfo.GetFiles();
            for (int i = 0; i < hFileInfos.Length; i++)
            {
                FileInfo hFileInfo = hFileInfos[i];
                // 読み取り専用解除
                if ((hFileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    hFileInfo.Attributes = FileAttributes.Normal;
                }
            }

            // ディレクトリ
            DirectoryInfo[] hDirectoryInfos = hDirectoryInfo.GetDirectories();
            for (int i = 0; i < hDirectoryInfos.Length; i++)
            {
                DirectoryInfo hChildInfo = hDirectoryInfos[i];
                // ディレクトリの中にあるファイルやディレクトリを全部削除
                DeleteDirectory(hChildInfo);
            }

            // 読み取り専用解除
            if ((hDirectoryInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                // Setting only Directory also drops every other attribute the directory had.
                hDirectoryInfo.Attributes = FileAttributes.Directory;
            }

            // このディレクトリを削除
            hDirectoryInfo.Delete(true);
        }

    }


    /// <summary>
    /// Found by installutil through RunInstaller(true). Installs the service as LocalSystem, with
    /// automatic start, under the name AssetCoordinator Update.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : System.Configuration.Install.Installer
    {
        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
        private System.ServiceProcess.ServiceInstaller serviceInstaller1;
        private System.ComponentModel.IContainer components = null;

        public ProjectInstaller()
        {
            InitializeComponent();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region コンポーネント デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();

            // serviceProcessInstaller1
            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            // serviceInstaller1
            this.serviceInstaller1.Description = "AssetCoordinatorのアップデートサービスです。";
            this.serviceInstaller1.DisplayName = "AssetCoordinator Update";
            this.serviceInstaller1.ServiceName = "AssetCoordinator Update";
            this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;

            // ProjectInstaller
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});

        }

        #endregion
    }
    // 結果の書き出しクラス
    public class ResultWrite
    {
        /// <summary>
        /// Replaces rather than appends: an existing file is deleted after a half-second wait, then
        /// a new one is written with a single Shift_JIS line. If the write fails, the partial file
        /// is deleted and false is returned. An exception from the first delete is not caught and
        /// reaches the caller.
        /// </summary>
        public bool ResultWriteFile(String file, String data)
        {
            if (File.Exists(file))
            {
                System.Threading.Thread.Sleep(500);
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }

            // 書き込む
            try
            {
                System.Threading.Thread.Sleep(500);
                // ファイルを開く（既存ファイルの末尾に追加書き込み
                Encoding enc = Encoding.GetEncoding("Shift_JIS");
                StreamWriter w = new StreamWriter(file, true, enc);
                w.WriteLine(data);
                w.Close();
                return true;
            }
            catch
            {
                File.Delete(file);
                return false;
            }
        }
    }    
}
