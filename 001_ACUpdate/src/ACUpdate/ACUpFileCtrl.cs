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
            string[] stArityTmp;
            stArityTmp = strdata.Split('\u000B');
            if (stArityTmp.Length < 11) Array.Resize(ref stArityTmp, 11);

            if (stArityTmp[0] == null) kind = "";
            else kind = stArityTmp[0];
            if (stArityTmp[1] == null) dt = "";
            else dt = stArityTmp[1];
            if (stArityTmp[2] == null) server = "";
            else server = stArityTmp[2];
            if (stArityTmp[3] == null) port = "";
            else port = stArityTmp[3];
            if (stArityTmp[4] == null) domain = "";
            else domain = stArityTmp[4];
            if (stArityTmp[5] == null) user  = "";
            else user = stArityTmp[5];
            if (stArityTmp[6] == null) password = "";
            else password = stArityTmp[6];
            if (stArityTmp[7] == null) ACVer = "";
            else ACVer = stArityTmp[7];
            if (stArityTmp[8] == null) ACAddonZip = "";
            else ACAddonZip = stArityTmp[8];
            if (stArityTmp[9] == null) ACAddonZipExtractDir = "";
            else ACAddonZipExtractDir = stArityTmp[9];
            if (stArityTmp[10] == null) ACAddonExePath = "";
            else ACAddonExePath = stArityTmp[10];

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
