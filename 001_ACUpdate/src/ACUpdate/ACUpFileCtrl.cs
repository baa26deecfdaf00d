/*
 * Decrypts the update request file and splits it into eleven fields, which the update service
 * receives through out parameters. Every field comes back as a string and never null, even when
 * the method returns false. A false return means the request is unreadable or incomplete.
 */
using System;

namespace ACUpdate
{
    class ACUpFileCtrl
    {
        private string dtstr()
        {   		
            string rts = DateTime.Now.ToString("yyyyMMddHHmmss");
            return rts;
        }

        
        public bool readACUpFile(
            string  filenm
            , out string kind
            , out string dt
            , out string server
            , out string port
            , out string domain
            , out string user
            , out string password
            , out string ACVer
            , out string ACAddonZip
            , out string ACAddonZipExtractDir
            , out string ACAddonExePath
            )
        {
            CommonUtility01.Cript3DES des = new CommonUtility01.Cript3DES();
            string strdata;
            // 暗号文を復号化
            strdata = des.DecryptTextFromFile(filenm);
            if (strdata == null) strdata = "";
            // '11'で分割
            string[] stArrayTmp;
            // DecryptTextFromFile returns only the first line of the plaintext, so the fields are
            // kept on one line and separated by the vertical tab character (code 11) rather than
            // by newlines.
            stArrayTmp = strdata.Split('\u000B');
            // Padding to 11 slots lets the indexing below succeed on short input. For example, a
            // failed decrypt gives "", which splits into one empty field. Resizing adds ten nulls,
            // all of which become "", and kind then fails the "remote" test.
            if (stArrayTmp.Length < 11) Array.Resize(ref stArrayTmp, 11);

            if (stArrayTmp[0] == null) kind = "";
            else kind = stArrayTmp[0];
            if (stArrayTmp[1] == null) dt = "";
            else dt = stArrayTmp[1];
            if (stArrayTmp[2] == null) server = "";
            else server = stArrayTmp[2];
            if (stArrayTmp[3] == null) port = "";
            else port = stArrayTmp[3];
            if (stArrayTmp[4] == null) domain = "";
            else domain = stArrayTmp[4];
            if (stArrayTmp[5] == null) user  = "";
            else user = stArrayTmp[5];
            if (stArrayTmp[6] == null) password = "";
            else password = stArrayTmp[6];
            if (stArrayTmp[7] == null) ACVer = "";
            else ACVer = stArrayTmp[7];
            if (stArrayTmp[8] == null) ACAddonZip = "";
            else ACAddonZip = stArrayTmp[8];
            if (stArrayTmp[9] == null) ACAddonZipExtractDir = "";
            else ACAddonZipExtractDir = stArrayTmp[9];
            if (stArrayTmp[10] == null) ACAddonExePath = "";
            else ACAddonExePath = stArrayTmp[10];

            // Server, port, domain and password may be empty, and the caller substitutes the
            // server when the domain is blank. Any fields beyond the eleventh are ignored.
            if (kind != "remote"
                || dt == "" || user == "" || ACVer == "" || ACAddonZip == "" || ACAddonZipExtractDir == "" ||ACAddonExePath == ""
                )
            {
                return false;
            }

            return true;
        }

    }
}
