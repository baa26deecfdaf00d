/*
 * Triple DES helper that derives its key and IV from constant strings and encrypts or decrypts
 * text held in files or byte arrays. The constructor computes the key and IV bytes once. Every
 * method then builds a fresh provider with those same bytes, so text written by EncryptTextToFile
 * in one instance can be read by DecryptTextFromFile in another. The update service calls
 * DecryptTextFromFile, which returns only the first line of the plaintext.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace CommonUtility01
{
    /// <summary>
    /// 鍵と初期化ベクトルを使って、文字列を暗号化・復号化するクラス
    /// </summary>
    public class Cript3DES
    {
        private const string sKey = "KEY_PLACEHOLDER_STRING";
        private const string sIV = "IV_PLACEHOLDER";
        private int iKeySize;
        private int iBlockSize;
        private byte[] Key;
        private byte[] IV;

        public Cript3DES()
        {
            Initial3DES();
        }

        private void Initial3DES()
        {
            // Only the default KeySize and BlockSize are taken from this provider: 192 and 64 bits
            // for Triple DES.
            TripleDESCryptoServiceProvider oDes = new TripleDESCryptoServiceProvider();
            iKeySize = oDes.KeySize;
            iBlockSize = oDes.BlockSize;
            // Takes KeySize/16 leading characters of sKey and encodes them as UTF-16. That is
            // 192/16 = 12 characters, giving 24 bytes, exactly the 192-bit key; dividing by 16
            // rather than 8 accounts for two bytes per character. sKey must be at least that long,
            // or Substring throws.
            Key = GetKey();
            // The IV is built the same way: 64/16 = 4 characters of sIV give 8 bytes, one block.
            IV = GetIV();
        }

        //kの鍵を取得するメソッド
        private byte[] GetKey()
        {
            //KeySizeビットを2の16進数で除算した値を格納する
            int iKey = iKeySize / 16;
            //sKeyより左からiKeyだけ取り出す
            string sKeys = sKey.Substring(0, iKey);
            //byte配列にして返す
            return System.Text.Encoding.Unicode.GetBytes(sKeys);
        }

        //IVを取得するメソッド
        private byte[] GetIV()
        {
            //BlockSizeビットを2の16進数で除算した値を格納する
            int iIV = iBlockSize / 16;
            //sIVより左からiIVだけ取り出す
            string sIVs = sIV.Substring(0, iIV);
            //byte配列にして返す
            return System.Text.Encoding.Unicode.GetBytes(sIVs);
        }

        /// <summary>
        /// 文字列を暗号化してファイルに格納する
        /// </summary>
        /// <param name="Data">暗号化する文字列</param>
        /// <param name="FileName">暗号化されたデータを格納するファイルのフルパス</param>
        /// <returns>true or false</returns>
        public bool EncryptTextToFile(String Data, String FileName)
        {

            try
            {
                // ファイルを作成する
                FileStream fsEncrypted = File.Open(FileName, FileMode.Create);
                TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
                // Uses the provider's default CBC mode with PKCS7 padding. WriteLine adds a line
                // break, so text that itself contains line breaks comes back from
                // DecryptTextFromFile only up to its first break.
                ICryptoTransform desEncrypt = DES.CreateEncryptor(Key, IV);
                CryptoStream cryptostream = new CryptoStream(fsEncrypted, desEncrypt, CryptoStreamMode.Write);
                StreamWriter swEncrypt = new StreamWriter(cryptostream);
                // ファイルに文字列を出力する
                swEncrypt.WriteLine(Data);
                // Closing the writer flushes the last padded block through the CryptoStream and
                // closes the file along with it, so the later Close calls find the streams already
                // closed.
                swEncrypt.Close();
                cryptostream.Close();
                fsEncrypted.Close();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 文字列をファイルに格納する
        /// 
        /// </summary>
        /// <param name="Data">格納する文字列</param>
        /// <param name="FileName">ファイルのフルパス</param>
        /// <returns>true or false</returns>
        public bool TESTTextToFile(String Data, String FileName)
        {
            // Writes plain text with no encryption, appending to any existing file in Shift_JIS.
            try
            {
                Encoding enc = Encoding.GetEncoding("Shift_JIS");
                StreamWriter w = new StreamWriter(FileName, true, enc);
                // ファイルに文字列を出力する
                w.WriteLine(Data);
                w.Close();
                
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// ファイルから暗号化されたデータを読み込み、復号する
        /// </summary>
        /// <param name="FileName">暗号化されているデータが格納されているファイルのフルパス</param>
        /// <returns>復号化した文字列</returns>
        public string DecryptTextFromFile(String FileName)
        {
            FileStream fsDecrypted = null;
            try
            {
                // ファイルを開く
                fsDecrypted = File.Open(FileName, FileMode.Open);

                // DES暗号処理オブジェクトを作成し、暗号解除オブジェクトを使って復号する
                TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
                // Requires the same Key and IV as the encryptor. A mismatched key or a damaged
                // file fails while reading, and the catch then returns null.
                ICryptoTransform desDecrypt = DES.CreateDecryptor(Key, IV);
                CryptoStream cryptostreamDecr = new CryptoStream(fsDecrypted, desDecrypt, CryptoStreamMode.Read);
                StreamReader sr = new StreamReader(cryptostreamDecr);
                // 文字列を読み込む
                string val = sr.ReadLine();
                // ファイルを閉じる
                sr.Close();
                cryptostreamDecr.Close();
                fsDecrypted.Close();

                // Only the first line is returned. An empty plaintext makes ReadLine return null,
                // the same value as any failure.
                return val;

            }
            catch (Exception)
            {
                if (fsDecrypted != null) fsDecrypted.Close();
                return null;
            }
        }

        /// <summary>
        /// メモリから暗号化されたデータ読み込み、復号する
        /// </summary>
        /// <param name="Data">暗号化されたデータの入った配列</param>
        /// <returns>復号化した文字列</returns>
        public string DecryptTextFromMemory(byte[] Data)
        {
            try
            {
                // 復号化対象のメモリを作成する
                MemoryStream msDecrypt = new MemoryStream(Data);
                // 3DES暗号処理オブジェクトをインスタンス化してメモリ領域を作成する
                TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
                ICryptoTransform desDecrypt = DES.CreateDecryptor(Key, IV);
                CryptoStream cryptostreamDecr = new CryptoStream(msDecrypt, desDecrypt, CryptoStreamMode.Read);
                // 文字列を読み込む
                Byte[] sTemp = new Byte[Data.Length];
                int iLen = 0, iRead;
                while ((iRead = cryptostreamDecr.Read(sTemp, iLen, sTemp.Length - iLen)) > 0) iLen += iRead;
                // Decoded as UTF-8, matching the default encoding of EncryptTextToFile's
                // StreamWriter. Only CryptographicException is caught, so a null Data array throws
                // out of the method.
                return new UTF8Encoding().GetString(sTemp, 0, iLen);

            }
            catch (CryptographicException)
            {
                return null;
            }

        }

    }
}
