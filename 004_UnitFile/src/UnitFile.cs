using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Configuration;
using Microsoft.Win32;

namespace UnitFile
{
    /// <summary>
    /// Exit codes: 0 joined and parts deleted, 1 no folder path, 2 no parts, 3 any exception while
    /// joining or deleting.
    /// </summary>
    class UnitFile
    {
        //registry key
        public const string AC_REG_KEY = @"SOFTWARE\AC6";

        //check block
        const int DIV_BYTE = 15 * 1048576;
        /// <summary>
        /// Copy buffer of 1.5 MB; each part is streamed through it, so memory stays fixed whatever
        /// the part size.
        /// </summary>
        const int READ_BYTE = 1536 * 1024;

        const int SUCCESS = 0;
        const int GETPATH_ERROR = 1;
        const int FILE_NOT_FOUND = 2;
        const int UNIT_FILE_ERROR = 3;

        static int Main(string[] args)
        {
            string splitFilePath = GetSplitFilePath();

            // unable to get access path to file
            if (splitFilePath == null)
            {
                return GETPATH_ERROR;
            }

            // if directory isn't exists then return 1
            if (!Directory.Exists(splitFilePath))
            {
                return GETPATH_ERROR;
            }

            // FileMode.Create below truncates any earlier archive with this name.
            string unitFilePath = splitFilePath + "\\AC610UPD.zip";

            try
            {
                //reading file from directory
                string[] files = Directory.GetFileSystemEntries(splitFilePath, "AC610UPD_*.exe");

                //no exists file
                if (files == null || files.Length == 0)
                {
                    return FILE_NOT_FOUND;
                }

                // Parts are joined in part-number order (GetFileSystemEntries returns them in the
                // file system's order): a shorter name has the smaller number, so AC610UPD_9.exe
                // comes before AC610UPD_10.exe, and names of one length compare character by character.
                Array.Sort(files, (x, y) => x.Length != y.Length ? x.Length - y.Length : string.CompareOrdinal(x, y));

                using (FileStream unitFile = new FileStream(unitFilePath, FileMode.Create, FileAccess.Write))
                {
                    int read = 0;
                    long fileSize = 0;
                    byte[] buffer = new byte[READ_BYTE];

                    foreach (string file in files)
                    {
                        using (FileStream splitFile = new FileStream(file, FileMode.Open, FileAccess.Read))
                        {
                            // read a file length
                            fileSize = splitFile.Length;

                            // write byte
                            while (fileSize > 0)
                            {
                                //read until no bytes of the file are left
                                read = splitFile.Read(buffer, 0, (int)Math.Min(READ_BYTE, fileSize));
                                // Writes only the count actually read, since Read may return fewer
                                // bytes than requested.
                                unitFile.Write(buffer, 0, read);
                                fileSize = fileSize - read;
                            }
                        }
                    }
                }

                // Parts are deleted only after the archive stream is closed, so a failed join
                // leaves them in place.
                foreach (string file in files)
                {
                    File.Delete(file);
                }

                return SUCCESS;
            }
            catch (Exception)
            {
                // A failure may leave a partial archive and some parts already deleted.
                return UNIT_FILE_ERROR;
            }

        }

        /// <summary>
        /// get path for tomcat
        /// </summary>
        private static string GetSplitFilePath()
        {
            // get tomcat location from registry
            // last key is tomcat main location
            // set this key to appSettings.config
            RegistryKey registry = Registry.LocalMachine.OpenSubKey(AC_REG_KEY);
            if (registry == null)
            {
                return null;
            }
            // Value name comes from the TomcatPath app setting, falling back to "tomcat5path" when
            // it is missing or empty.
            String path = (String)registry.GetValue(ConfigurationManager.AppSettings["TomcatPath"] == null || ConfigurationManager.AppSettings["TomcatPath"].Length == 0 ? "tomcat5path" : ConfigurationManager.AppSettings["TomcatPath"]);
            // Closed before the null check so the key is released on both paths.
            registry.Close();

            if (path == null)
            {
                return null;
            }

            //acaddon base location
            string acaddon_path = @"\webapps\acaddon\WEB-INF\data";

            // Plain concatenation, so a stored path ending in a backslash gives a doubled
            // separator.
            return path + acaddon_path;
        }

        private static string convertEncode(string str)
        {
            System.Text.Encoding utf8 = System.Text.Encoding.UTF8;
            System.Text.Encoding sjis = System.Text.Encoding.GetEncoding("Shift_JIS");

            //文字列をバイト配列に変換
            byte[] utf8_bytes = utf8.GetBytes(str);

            //S-JISのバイト配列に変換
            byte[] sjis_bytes = System.Text.Encoding.Convert(utf8, sjis, utf8_bytes);

            //文字列に変換して返す
            return sjis.GetString(sjis_bytes);
        }
    }
}
