/*
 * Wraps the .NET TripleDES provider in two groups of helpers. The string-based ECB pair turns hex
 * text into bytes through HexaStrToArrayByte and HexaToDecimal. It then runs the private Encrypt
 * or Decrypt with zero padding and an all-zero IV, and returns the first 8 bytes, one DES block,
 * as uppercase hex. The byte-based CBC pair takes raw key, IV and data and uses PKCS7 padding. It
 * reports a CryptographicException by printing to the console and returning null instead of
 * throwing. Calls share no state, because each one builds its own provider and streams.
 */
using System;
using System.Linq;
using System.IO;
using System.Security.Cryptography;

namespace QRCode_Reader.Helper
{
    /// <summary>
    /// 3DES加解密算法,CBC，ECB模式，正序
    /// </summary>
    public class TripleDESHelper
    {
        #region 算法主体

        /// <summary>
        /// 3DES加密
        /// </summary>
        private static byte[] Encrypt(byte[] strArray, byte[] Key, byte[] IV)
        {
            byte[] result = null;
            CryptoStream ec = null;
            MemoryStream ms = null;

            try
            {
                ms = new MemoryStream();
                SymmetricAlgorithm cryptoServiceProvider = new TripleDESCryptoServiceProvider();
                // The key that is actually used is the one passed to CreateEncryptor, so Key must
                // be 16 or 24 bytes or it is rejected.
                cryptoServiceProvider.KeySize = 128;
                // ECB transforms each 8-byte block on its own, so the IV passed in has no effect
                // on the output.
                cryptoServiceProvider.Mode = CipherMode.ECB;
                // Zero padding fills the last block with 0x00 up to 8 bytes. For example, 5 input
                // bytes become one 8-byte block, while exactly 8 bytes get no padding at all.
                cryptoServiceProvider.Padding = PaddingMode.Zeros;

                ec = new CryptoStream(ms,
                    cryptoServiceProvider.CreateEncryptor(Key, IV),
                    CryptoStreamMode.Write);

                ec.Write(strArray, 0, strArray.Length);
                // This must run before ms.ToArray. It pushes the final padded block through the
                // transform, and without it that block would be missing from result.
                ec.FlushFinalBlock();

                result = ms.ToArray();
            }
            catch (Exception)
            {
                // The rethrow keeps the original stack trace, and the finally block still closes
                // both streams.
                throw;
            }
            finally
            {
                if (ec != null)
                {
                    ec.Close();
                }
                if (ms != null)
                {
                    ms.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// 3DES解密
        /// </summary>
        /// <param name="Value">要解密的字节数组值</param>
        /// <param name="Key">加密字节数组密钥</param>
        /// <param name="IV">加密初始化变量</param>
        /// <returns>解密后的字节数组</returns>
        private static byte[] Decrypt(byte[] Value, byte[] Key, byte[] IV)
        {
            MemoryStream mStream = null;
            CryptoStream cStream = null;
            byte[] result = null;

            try
            {
                SymmetricAlgorithm cryptoServiceProvider = new TripleDESCryptoServiceProvider();
                cryptoServiceProvider.KeySize = 128;
                cryptoServiceProvider.Mode = CipherMode.ECB;
                cryptoServiceProvider.Padding = PaddingMode.Zeros;

                mStream = new MemoryStream(Value);
                cStream = new CryptoStream(mStream,
                    cryptoServiceProvider.CreateDecryptor(Key, IV),
                    CryptoStreamMode.Read);

                // The buffer is as long as the ciphertext. Zero padding strips nothing, so any
                // 0x00 padding bytes stay in the plaintext.
                result = new byte[Value.Length];
                cStream.Read(result, 0, result.Length);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (mStream != null)
                {
                    mStream.Close();
                }
                if (cStream != null)
                {
                    cStream.Close();
                }
            }

            return result;
        }

        #endregion

        #region 方法调用
        /// <summary>
        /// 3DES ECB 模式加密
        /// </summary>
        public static string TripleDESEncryptorForECB(string hexStr, string key)
        {
            // Key arrives as hex text, so 32 hex characters give a 16-byte key. An odd-length
            // string comes back as null and makes the cipher call fail.
            byte[] Key = HexaStrToArrayByte(key);
            byte[] strArray = HexaStrToArrayByte(hexStr);
            byte[] IV = new byte[8];
            byte[] bytesEncodeARQC = Encrypt(strArray, Key, IV);
            // Only the first 8 bytes are formatted, so output past one block is dropped. For
            // example, "0011223344556677" gives 8 bytes, one block, and a 16-character uppercase
            // hex string once BitConverter's dashes are removed.
            return System.BitConverter.ToString(bytesEncodeARQC, 0, 8).Replace("-", "");
        }

        /// <summary>
        /// 3DES ECB 模式解密
        /// </summary>
        public static string TripleDESDecryptForECB(string hexStr, string key)
        {
            string temp = key + key.Substring(0, 16);
            byte[] Key = HexaStrToArrayByte(key);
            byte[] Value = HexaStrToArrayByte(hexStr);
            byte[] IV = new byte[8];
            // As on the encrypt side, ECB ignores the zero IV, and only the first 8 decrypted
            // bytes are returned as hex.
            byte[] bytesDecodeARQC = Decrypt(Value, Key, IV);
            return System.BitConverter.ToString(bytesDecodeARQC, 0, 8).Replace("-", "");
        }

        /// <summary>
        /// 十六进制字符串转换为字节数组
        /// </summary>
        private static byte[] HexaStrToArrayByte(string Hexa)
        {
            byte[] result = null;

            // An odd length returns null without an exception, which leaves the failure to the
            // caller.
            if (Hexa.Length % 2 == 0)
            {
                result = new Byte[Hexa.Length / 2];

                for (int j = 0; j < Hexa.Length; j += 2)
                {
                    // Each pair of characters becomes the high nibble times 16 plus the low
                    // nibble; for example, "3F" gives 3*16+15 = 63.
                    result[j / 2] = (byte)(HexaToDecimal(Hexa.Substring(j, 1)) * 16 + HexaToDecimal(Hexa.Substring(j + 1, 1)));
                }
            }

            return result;
        }

        /// <summary>
        /// 单一十六进制字符转换为数字
        /// </summary>
        private static byte HexaToDecimal(string Hexa)
        {
            byte result = 0;

            // Upper-casing lets lowercase a to f match. Any other character falls to default and
            // quietly yields 0, so "G1" converts to 0x01.
            switch (Hexa.ToUpper())
            {
                case "1":
                    result = 1;
                    break;
                case "2":
                    result = 2;
                    break;
                case "3":
                    result = 3;
                    break;
                case "4":
                    result = 4;
                    break;
                case "5":
                    result = 5;
                    break;
                case "6":
                    result = 6;
                    break;
                case "7":
                    result = 7;
                    break;
                case "8":
                    result = 8;
                    break;
                case "9":
                    result = 9;
                    break;
                case "0":
                    result = 0;
                    break;
                case "A":
                    result = 10;
                    break;
                case "B":
                    result = 11;
                    break;
                case "C":
                    result = 12;
                    break;
                case "D":
                    result = 13;
                    break;
                case "E":
                    result = 14;
                    break;
                case "F":
                    result = 15;
                    break;
                default:
                    break;
            }

            return result;
        }

        #endregion

        #region 3DES CBC 加解密

        /// <summary>
        /// Unlike the ECB helpers, this works on raw bytes and returns the whole ciphertext. PKCS7
        /// always adds 1 to 8 bytes, so 8 data bytes encrypt to 16.
        /// </summary>
        public static byte[] Des3EncodeCBC(byte[] key, byte[] iv, byte[] data)
        {
            try
            {
                MemoryStream ms = new MemoryStream();
                TripleDESCryptoServiceProvider tdsp = new TripleDESCryptoServiceProvider();
                tdsp.Mode = CipherMode.CBC;
                tdsp.Padding = PaddingMode.PKCS7;
                CryptoStream cs = new CryptoStream(ms, tdsp.CreateEncryptor(key, iv), CryptoStreamMode.Write);
                cs.Write(data, 0, data.Length);
                cs.FlushFinalBlock();
                byte[] encryptedData = ms.ToArray();
                cs.Close();
                ms.Close();
                return encryptedData;
            }
            catch (CryptographicException e)
            {
                // Only CryptographicException is caught here and turned into a null return; other
                // exception types still reach the caller.
                Console.WriteLine("A Cryptographic error occurred: {0}", e.Message);
                return null;
            }
        }

        public static byte[] Des3DecodeCBC(byte[] key, byte[] iv, byte[] data)
        {
            try
            {
                MemoryStream ms = new MemoryStream(data);
                TripleDESCryptoServiceProvider tdsp = new TripleDESCryptoServiceProvider();
                tdsp.Mode = CipherMode.CBC;
                tdsp.Padding = PaddingMode.PKCS7;
                CryptoStream cs = new CryptoStream(ms, tdsp.CreateDecryptor(key, iv), CryptoStreamMode.Read);
                // The buffer is sized to the ciphertext, and Read reports how many bytes remain
                // once PKCS7 padding is removed. For example, 16 ciphertext bytes holding 8 data
                // bytes are trimmed to an 8-byte array by the Resize below.
                byte[] decryptedData = new byte[data.Length];
                int length = cs.Read(decryptedData, 0, decryptedData.Length);
                Array.Resize(ref decryptedData, length);
                cs.Close();
                ms.Close();
                return decryptedData;
            }
            catch (CryptographicException e)
            {
                // Bad padding found during decryption is raised as a CryptographicException, so a
                // wrong key or IV usually ends here with a null result.
                Console.WriteLine("A Cryptographic error occurred: {0}", e.Message);
                return null;
            }
        }

        #endregion 

    }
}
