/*
 * Turns strings into their stored encrypted form and back. Encryption runs DES with key and IV
 * arrays fixed in the code, then Base64 encoding, then a character shuffle by Enstr2. Decryption
 * undoes these in reverse order: Destr2, Base64 decoding, then DES decryption. DecryptLsString
 * reads the lsstring connection string from configuration and supplies the connection string that
 * every DAO in the namespace uses. Each encrypt method pairs only with a decrypt that uses the
 * same key and IV, and both sides convert text with Encoding.Default, so that encoding must match
 * where each runs. Decoding failures are swallowed, and the methods return a partly processed or
 * empty string instead.
 */
using LS.Model;
using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LS.DAL_SQL
{
    public class LSConfigStringDAO
    {
        private readonly Mg mg = new Mg();

        /// <summary>
        /// 连接字符串加密函数
        /// </summary>
        /// <param name="Str">目标加密字符串</param>
        /// <returns></returns>
        public string EncryptLsString(string Str)
        {
            //构建加解密对象
            byte[] plainByte = Encoding.Default.GetBytes(Str);
            // These arrays must match the ones in DecryptLsString byte for byte, or stored strings
            // can no longer be decrypted.
            byte[] key = new byte[8] { 11, 12, 13, 14, 15, 16, 17, 18 };
            byte[] vector = new byte[8] { 21, 22, 23, 24, 25, 26, 27, 28 };
            ICryptoTransform des = new DESCryptoServiceProvider { Key = key, IV = vector }.CreateEncryptor();

            MemoryStream ms = new MemoryStream();
            CryptoStream cryptostream = new CryptoStream(ms, des, CryptoStreamMode.Write);
            //读取目标字符串至加密对象
            cryptostream.Write(plainByte, 0, plainByte.Length);
            // FlushFinalBlock writes the last, padded block. Without it the MemoryStream would
            // lack the final bytes of ciphertext.
            cryptostream.FlushFinalBlock();
            //返回加密结果
            return Enstr2(Convert.ToBase64String(ms.ToArray()));
        }

        /// <summary>
        /// 连接信息字符串解密函数
        /// </summary>
        /// <returns></returns>
        public string DecryptLsString()
        {
            // A missing lsstring entry makes the indexer return null, and this line then throws. A
            // present but blank value skips decryption and is returned unchanged.
            string Str = ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString;
            if (!string.IsNullOrWhiteSpace(Str))
            {
                // Destr2 must run before Base64 decoding, because Enstr2 inserted extra characters
                // into the Base64 text.
                Str = Destr2(Str);

                try
                {
                    //构建加解密对象
                    byte[] cipherText = Convert.FromBase64String(Str);
                    byte[] key = new byte[8] { 11, 12, 13, 14, 15, 16, 17, 18 };
                    byte[] vector = new byte[8] { 21, 22, 23, 24, 25, 26, 27, 28 };
                    SymmetricAlgorithm des = new DESCryptoServiceProvider { Key = key, IV = vector };

                    MemoryStream ms = new MemoryStream(cipherText, 0, cipherText.Length);
                    ICryptoTransform decryptor = des.CreateDecryptor();
                    CryptoStream cryptostream = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);
                    // ReadToEnd pulls the ciphertext through the decryptor. Invalid Base64, a
                    // wrong key or bad padding throws into the empty catch, leaving Str as the
                    // Destr2 output rather than the original configuration value.
                    Str = new StreamReader(cryptostream, Encoding.Default).ReadToEnd();
                    //返回解密结果
                }
                catch
                {

                }
            }

            return Str;
        }

        /// <summary>
        /// 密码字符串加密函数
        /// </summary>
        /// <param name="Str">目标加密字符串</param>
        /// <returns></returns>
        public string EncryptPassString(string Str)
        {
            //构建加解密对象
            byte[] plainByte = Encoding.Default.GetBytes(Str);
            // Uses a separate key and IV from the connection-string pair, so values produced here
            // cannot be read back by DecryptLsString.
            byte[] key = new byte[8] { 31, 32, 33, 34, 35, 36, 37, 38 };
            byte[] vector = new byte[8] { 41, 42, 43, 44, 45, 46, 47, 48 };
            ICryptoTransform des = new DESCryptoServiceProvider { Key = key, IV = vector }.CreateEncryptor();

            MemoryStream ms = new MemoryStream();
            CryptoStream cryptostream = new CryptoStream(ms, des, CryptoStreamMode.Write);
            //读取目标字符串至加密对象
            cryptostream.Write(plainByte, 0, plainByte.Length);
            cryptostream.FlushFinalBlock();
            //返回加密结果
            return Enstr2(Convert.ToBase64String(ms.ToArray()));
        }

        /// <summary>
        /// 水晶报表密码字符串解密
        /// </summary>
        /// <returns></returns>
        public byte[] DecryptPassString()
        {
            // Despite the name, no cipher is applied. The stored value is unshuffled and
            // Base64-decoded, and only bytes 1 and 3 of the result are copied into a new 8-byte
            // array whose other positions keep their default value.
            string Str = ConfigurationManager.ConnectionStrings["crystring"].ConnectionString;
            Str = Destr2(Str);

            // This 8-byte initial buffer lets the finally block read positions 1 and 3 even when
            // Base64 decoding fails.
            byte[] cipherText = new byte[8];
            byte[] vector = new byte[8];

            try
            {
                //构建加解密对象
                cipherText = Convert.FromBase64String(Str);
            }
            catch
            {

            }
            finally
            {
                //返回解密结果
                vector[1] = cipherText[1];
                vector[3] = cipherText[3];
            }

            return vector;
        }

        /// <summary>
        /// 特殊加密
        /// </summary>
        /// <param name="Str"></param>
        /// <returns></returns>
        public string Enstr2(string Str)
        {
            // Strings of 4 characters or fewer pass through unchanged. Otherwise the character at
            // index 2 becomes the three digits of (code + 157) * 2 - 32, placed at indexes 2, 4
            // and 6, and the string grows by two. For 'A' (65) the value is 412, so '4' goes to
            // index 2, '2' to 4 and '1' to 6. Base64 characters always give three digits.
            if (Str.Length > 4)
            {
                //获取目标数据
                char[] chars = ((Str.Substring(2, 1).ToCharArray()[0] + 157) * 2 - 32).ToString(mg.Cu()).ToCharArray();
                //去除目标数据
                Str = Str.Remove(2, 1);
                //插入目标数据
                Str = Str.Insert(2, chars[0].ToString());
                Str = Str.Insert(4, chars[2].ToString());
                Str = Str.Insert(6, chars[1].ToString());
            }

            return Str;
        }

        /// <summary>
        /// 特殊解密
        /// </summary>
        /// <param name="Str"></param>
        /// <returns></returns>
        public string Destr2(string Str)
        {
            // Any parse failure, such as a non-digit at index 2, 4 or 6, is swallowed, and the
            // input comes back unchanged because Str is reassigned only after every conversion
            // succeeds.
            try
            {
                // Reverses Enstr2 and skips strings of 6 characters or fewer. The digits at
                // indexes 2, 6 and 4 are read as hundreds, tens and units, so '4', '1' and '2'
                // give (412 + 32) / 2 - 157 = 65, which is 'A'. Removing at index 6, then 4, then
                // 2 keeps the lower indexes valid while deleting.
                if (Str.Length > 6)
                {
                    //计算目标数据
                    int Num = (Convert.ToInt16(Str.Substring(2, 1), mg.Cu()) * 100
                        + Convert.ToInt16(Str.Substring(6, 1), mg.Cu()) * 10
                        + Convert.ToInt16(Str.Substring(4, 1), mg.Cu()) + 32) / 2 - 157;

                    //获取目标数据
                    char c = Convert.ToChar(Num);
                    //去除目标数据
                    Str = Str.Remove(6, 1);
                    Str = Str.Remove(4, 1);
                    Str = Str.Remove(2, 1);
                    Str = Str.Insert(2, c.ToString());
                }
            }
            catch
            {

            }

            return Str;
        }

        /// <summary>
        /// 传入加密密钥加密数据
        /// </summary>
        /// <returns></returns>
        public string EncryDataString(string Str, byte[] ByteKey)
        {
            //构建加解密对象
            byte[] plainByte = Encoding.Default.GetBytes(Str);
            // The key is fixed, but the IV comes from the caller. DES needs an 8-byte IV, so any
            // other length makes the IV assignment throw, and DecryDataString must receive the
            // same ByteKey.
            byte[] key = new byte[8] { 51, 52, 53, 54, 55, 56, 57, 58 };
            ICryptoTransform des = new DESCryptoServiceProvider { Key = key, IV = ByteKey }.CreateEncryptor();

            MemoryStream ms = new MemoryStream();
            CryptoStream cryptostream = new CryptoStream(ms, des, CryptoStreamMode.Write);
            //读取目标字符串至加密对象
            cryptostream.Write(plainByte, 0, plainByte.Length);
            cryptostream.FlushFinalBlock();
            //返回加密结果
            return Enstr2(Convert.ToBase64String(ms.ToArray()));
        }

        /// <summary>
        /// 传入解密密钥解密数据
        /// </summary>
        /// <returns></returns>
        public string DecryDataString(string Str, byte[] ByteKey)
        {
            // Blank input, and any later failure in decoding or decryption, both yield an empty
            // string. Callers therefore cannot tell an empty stored value from one that failed to
            // decrypt.
            if (string.IsNullOrWhiteSpace(Str))
            {
                return string.Empty;
            }

            Str = Destr2(Str);

            try
            {
                //构建加解密对象
                byte[] cipherText = Convert.FromBase64String(Str);
                byte[] key = new byte[8] { 51, 52, 53, 54, 55, 56, 57, 58 };
                SymmetricAlgorithm des = new DESCryptoServiceProvider { Key = key, IV = ByteKey };

                MemoryStream ms = new MemoryStream(cipherText, 0, cipherText.Length);
                ICryptoTransform decryptor = des.CreateDecryptor();
                CryptoStream cryptostream = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);
                //返回解密结果
                return new StreamReader(cryptostream, Encoding.Default).ReadToEnd();
            }
            catch
            {
                return string.Empty;
            }
        }

    }
}
