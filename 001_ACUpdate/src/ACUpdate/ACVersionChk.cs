/*
 * Reads the installed product version from the first key=value line of a text file and places it
 * relative to a minimum and a maximum dotted version. It returns -1, 0 or 1. GetAndChkACVer calls
 * getver itself, so callers pass only the file path and the two bounds. A version is in range only
 * when it lies strictly between them.
 */
using System;
using System.Text;
using System.IO;

namespace ACUpdate
{
    class ACVersionChk
    {
        /// <summary>
        /// Static, so the value from the latest getver call is shared by every instance.
        /// </summary>
        private static string ACVersion;
        private static int[] ACVerInt = new int[3];

        public bool GetVersion(string file)
        {
            return false;
        }
        public bool getver(string file , ref string ver)
        {
            // A missing file, or a first line with no '=', ends in the catch and returns false.
            try
            {
                // Only the first line is used, and only the text after its first '='. For example,
                // version=6.0.5 followed by CR LF yields 6.0.5, because Trim removes the carriage
                // return that the split on newline leaves behind. The key before '=' is not
                // checked.
                StreamReader sr = new StreamReader(file, Encoding.GetEncoding("Shift_JIS"));
                string data = sr.ReadToEnd();
                sr.Close();
                // '10'で分割
                string[] STrData1;
                STrData1 = data.Split('\n');
                string[] STrData2;
                STrData2 = STrData1[0].Split('=');
                ACVersion = STrData2[1].Trim();
                ver = ACVersion;
                if (ver == "") return false;

                return true;
            }
            catch
            {
                return false;
            }
        }
        public bool chgVerInt(string ver)
        {
            // '.'で分割
            string[] STrData1;
            STrData1 = ver.Split('.');
            ACVerInt[0] = int.Parse(STrData1[0]);
            ACVerInt[1] = int.Parse(STrData1[1]);
            ACVerInt[2] = int.Parse(STrData1[2]);

            return true;
        }
        // 戻り　－１ 最小バージョン以下　０　範囲内　１　最大バージョン以上
        public int GetAndChkACVer(string file , string minversion ,string maxversion)
        {
            string ver = "";
            // Ac 現在インストール済みのバージョン取得
            if (!getver(file, ref ver)) return -1;

            string[] STrACIntDta;
            STrACIntDta = ver.Split('.');

            string[] STrMinVerDta;
            STrMinVerDta = minversion.Split('.');
            string[] STrMaxVerDta;
            STrMaxVerDta = maxversion.Split('.');

            int[] ACintver = new int[3];
            int[] chkMinVernm = new int[3];
            int[] chkMaxVernm = new int[3];
            // Each version needs at least three dot-separated numeric parts, or Parse or the index
            // throws to the caller. Any parts after the third are ignored.
            ACintver[0] = int.Parse(STrACIntDta[0]);
            ACintver[1] = int.Parse(STrACIntDta[1]);
            ACintver[2] = int.Parse(STrACIntDta[2]);
            chkMinVernm[0] = int.Parse(STrMinVerDta[0]);
            chkMinVernm[1] = int.Parse(STrMinVerDta[1]);
            chkMinVernm[2] = int.Parse(STrMinVerDta[2]);
            chkMaxVernm[0] = int.Parse(STrMaxVerDta[0]);
            chkMaxVernm[1] = int.Parse(STrMaxVerDta[1]);
            chkMaxVernm[2] = int.Parse(STrMaxVerDta[2]);

            bool BRetV = true;
            // A version equal to the minimum counts as below it. With minimum 5.99.99 and
            // installed 5.99.99, the third test (99 <= 99) gives -1. An installed 6.0.0 passes at
            // the first part.
            if (ACintver[0] < chkMinVernm[0]) BRetV = false;
            else if (ACintver[0] == chkMinVernm[0] && ACintver[1] < chkMinVernm[1]) BRetV = false;
            else if (ACintver[0] == chkMinVernm[0] && ACintver[1] == chkMinVernm[1] && ACintver[2] <= chkMinVernm[2]) BRetV = false;
            if ( !BRetV ) return -1;
            // Reaching the maximum counts as at or above it. With maximum 6.1.0, an installed
            // 6.1.0 returns 1. An installed 6.0.5 stops at 0 < 1 and returns 0.
            if (ACintver[0] > chkMaxVernm[0]) BRetV = false;
            else if (ACintver[0] == chkMaxVernm[0] && ACintver[1] > chkMaxVernm[1]) BRetV = false;
            else if (ACintver[0] == chkMaxVernm[0] && ACintver[1] == chkMaxVernm[1] && ACintver[2] >= chkMaxVernm[2]) BRetV = false;
            if (!BRetV) return 1;
            return 0;
        }
    }
}
