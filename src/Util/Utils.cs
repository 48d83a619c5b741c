/*
 * Stateless static helpers that convert between hex text and byte arrays, little-endian four-byte
 * integers, packed two-digit decimal bytes, seconds counted from the Unix epoch taken as local
 * time, and ASCII, UTF-8 and UTF-16 text. GetUnicodeString sends its input through
 * HexStringToByteArray before decoding it as UTF-16. UTF8BytesToString cuts its range out with
 * GetSubByteArray. Several pairs undo each other, such as IntegerToByteArray with ByteArrayToInt,
 * IntegerToHex with HexToInteger, and ConvertIntDateTime with ConvertDateTimeDouble, so a change
 * to one end of a pair has to be made to the other as well. MD5Encrypt turns text into a hex
 * digest, and GetRandom draws bytes from a cryptographic generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

namespace QRCode_Reader.Util
{
    /// <summary>
    /// Has no fields, so every method works only on its arguments.
    /// </summary>
    class Utils
    {
        /// <summary>
        /// Unanchored, so it matches as soon as any character outside 0-9, A-F and a-f appears
        /// anywhere. Whitespace already falls outside that class, so a space also counts.
        /// </summary>
        public const string PATTERN = @"([^A-Fa-f0-9]|\s+?)+"; 
        /// <summary>
        /// 是否含有非Hex字符
        /// </summary>
        /// <param name="str"></param>
        /// <returns>含有非Hex字符返回true  否则返回false</returns>
        public static bool IsHexNumber(string str)
        {
            // Returns true when a non-hex character is present: "1A2B" gives false, while "1A 2B"
            // and "0x1A" give true. An empty string gives false, and null throws
            // ArgumentNullException.
            return Regex.IsMatch(str, PATTERN);
        }

        /// <summary>
        /// 字符串转ByteArray
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static byte[] ASCStringToByteArray(string str)
        {
            // ASCII encoding replaces any character above 0x7F with '?' (0x3F), one byte per
            // character.
            return Encoding.ASCII.GetBytes(str);
        }

        /// <summary>
        /// Unicode to String
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string GetUnicodeString(string data)
        {
            // The hex text is first turned into bytes, then read as UTF-16 little-endian, so
            // "41004200" gives "AB". An odd-length hex string throws before any decoding takes
            // place.
            return Encoding.Unicode.GetString(Utils.HexStringToByteArray(data));
        }
        /// <summary>
        /// DateTime to string
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static string DateTimeFormatString(DateTime date)
        {
            int nYear = date.Year;
            int nMonth = date.Month;
            int nDay = date.Day;
            int nHour = date.Hour;
            int nMin = date.Minute;
            int nSecond = date.Second;
            // Builds a 24-hour "year-MM-dd HH:mm:ss" string, padding month, day and time fields to
            // two digits (3 becomes "03"). The year is not padded.
            string strResult = nYear.ToString() + "-" + string.Format("{0:D2}",nMonth) + "-"
                + string.Format("{0:D2}", nDay) + " " + string.Format("{0:D2}",nHour) + ":" + string.Format("{0:D2}", nMin) + ":"
                + string.Format("{0:D2}", nSecond);
            return strResult;
        }
        public static string ByteArrayTOAscallString(byte[] ascallData)
        {
            // Bytes above 0x7F decode as '?'. Zero bytes stay in the string as '\0', so trailing
            // padding from a fixed buffer remains in the result.
            return Encoding.ASCII.GetString(ascallData);
        }
        /// <summary>
        /// 字符串转成MD5(16或者32位)
        /// </summary>
        /// <param name="password"></param>
        /// <param name="bit"></param>
        /// <returns></returns>
        public static string MD5Encrypt(string password, int bit)
        {
            // Hashes the UTF-8 bytes of the text, which yields 16 bytes and therefore 32 lowercase
            // hex characters.
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] t = md5.ComputeHash(Encoding.UTF8.GetBytes(password));
            StringBuilder sb = new StringBuilder();
            foreach (var b in t)
            {
                sb.Append(b.ToString("x2"));
            }

            // bit 16 keeps characters 8 to 23, which are the middle eight digest bytes (bytes 4 to
            // 11). bit 32 keeps everything, and any other value returns an empty string.
            if (bit == 16)
            {
                return sb.ToString().Substring(8, 16);
            }
            else if (bit == 32)
            {
                return sb.ToString();
            }
            return string.Empty;
        }
         /// <summary>
        ///  获取ASCII字符串(aascall)
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static byte[] GetStringASCII(string str)
        {
            // Produces the same bytes as ASCStringToByteArray.
            return Encoding.ASCII.GetBytes(str);
        }
        /// <summary>
        ///  将HEX字符串转换为Byte[]数组
        ///  说明：会将HEX字符串中的0x去除，并且如果长度是2的倍数进行handle，如果不是的话就抛出异常
        /// </summary>
        /// <param name="hexStr">取成16进制的字符串</param>
        /// <returns>字节数组</returns>
        public static byte[] HexStringToByteArray(string hexStr)
        {

            // null and "" both give an empty array rather than an exception.
            if (string.IsNullOrEmpty(hexStr))
            {
                return new byte[0];
            }
            //将0x进行去除
            if (hexStr.StartsWith("0x"))
            {
                // Only a lowercase "0x" prefix is removed. An uppercase "0X" stays in place, and
                // parsing its pair then throws FormatException.
                hexStr = hexStr.Remove(0, 2);
            }

            int byteLength = hexStr.Length;
            // The length check runs after the prefix is removed, so "0xABC" becomes "ABC", length
            // 3, and throws.
            if (byteLength % 2 == 1)
            {
                throw new ArgumentException("Invalid length of bytes:" + byteLength);
            }
            int sum = byteLength / 2;
            var bytes = new byte[sum];

            for (int i = 0; i < sum; i++)
            {
                // Each two-character slice is parsed on its own, so "1f" gives 0x1F, and a non-hex
                // character throws FormatException.
                var b = byte.Parse(hexStr.Substring(2 * i, 2), System.Globalization.NumberStyles.HexNumber);
                bytes[i] = b;
            }

            return bytes;
        }

        /// <summary>
        /// 字节数组转换为十六进制的字符
        /// </summary>
        /// <param name="bytes">字节数组</param>
        /// <returns>十六进制的字符</returns>
        public static string ByteArrayToHexString(byte[] bytes)
        {
            // A null or empty array gives an empty string.
            if (bytes == null || bytes.Count() < 1)
            {
                return string.Empty;
            }

            int size = bytes.Count();
            var hexString = new StringBuilder();
            for (int i = 0; i < size; i++)
            {
                // Convert.ToString with base 16 drops leading zeros, so 0x0A becomes "a", then
                // "A", and is padded to "0A". The output is uppercase with no separators.
                string tempStr = Convert.ToString(bytes[i], 16).ToUpper();
                hexString.Append(tempStr.Length == 1 ? "0" + tempStr : tempStr);
            }
            return hexString.ToString();

        }
      
        /// <summary>
        /// 字节数组转换为十六进制的字符
        /// </summary>
        /// <param name="bytes">字节数组</param>
        /// <returns>十六进制的字符</returns>
        public static string ByteArrayToHexString(byte[] bytes,int startIndex,int length)
        {
            // Only null or empty input is guarded. A range that runs past the end throws
            // IndexOutOfRangeException, and a length of 0 gives an empty string.
            if (bytes == null || bytes.Count() < 1)
            {
                return string.Empty;
            }

            var hexString = new StringBuilder();
            for (int i = startIndex; i < startIndex + length ;i++ )
            {
                string tempStr = Convert.ToString(bytes[i], 16).ToUpper();
                hexString.Append(tempStr.Length == 1 ? "0" + tempStr : tempStr);
            }
            return hexString.ToString();

        }
        /// <summary>
        /// Integer转换为BCD byte
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static byte IntegerToHex(int value)
        {
            // Packs a value in 0 to 99 as two decimal digits, so 45 gives 0x45. At 100 and above
            // the high nibble exceeds 9: 123 gives (12 << 4) + 3 = 0xC3.
            byte high = (byte)(value / 10);
            byte low = (byte)(value % 10);

            return (byte)((high << 4) + low);
        }

        /// <summary>
        /// 時間戳轉為標準時間
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static DateTime ConvertIntDateTime(double d)
        {
            // The epoch is converted to local time and d seconds are added to it, so 0 returns the
            // epoch as local time. Fractions of a second are kept because d is a double.
            return TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970,1,1)).AddSeconds(d);
        }   

        /// <summary>
        /// BCD to Integer
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int HexToInteger(byte value)
        {
            // Undoes IntegerToHex, so 0x45 gives 45. Nibbles above 9 are not rejected: 0x1A gives
            // 1*10 + 10 = 20.
            int highinteger = (value >> 4) & 0x0f;
            int lowinteger = (value) & 0x0f;

            return highinteger * 10 + lowinteger;
        }
        /// <summary>
        /// 字节数组转换成字符串  用于读取卡内序列号
        /// </summary>
        /// <param name="btAryHex">包含的字节</param>
        /// <param name="nIndex">字节开始位置</param>
        /// <param name="nLen">字节的长度</param>
        /// <returns>返回字符串格式的 ，如返回转换为字符串的结果</returns>
        public static string ByteArrayToString(byte[] btAryHex, int nIndex, int nLen)
        {
            // Clamps a range that runs past the end: with 10 bytes, index 8 and length 5, nLen
            // becomes 2. If the index is beyond the end, nLen turns negative and the result is
            // empty.
            if (nIndex + nLen > btAryHex.Length)
            {
                nLen = btAryHex.Length - nIndex;
            }

            string tempStr = string.Empty;
            for (int i = nIndex; i < nIndex + nLen; i++)
            {
                // Each byte becomes two uppercase hex digits, so 0x0A gives "0A".
                tempStr += string.Format("{0:X2}", btAryHex[i]);
            }
            return tempStr;
        }

        /// <summary>
        /// 函数功能:将字节数组转换成整数 
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static int ByteArrayToInt(byte[] stream)
        {
            // Reads bytes 0 to 3 as little-endian, so [0x78,0x56,0x34,0x12] gives 0x12345678.
            // Fewer than four bytes throws IndexOutOfRangeException. A top byte of 0x80 or more
            // gives a negative int, for example [0,0,0,0x80] gives int.MinValue.
            int value = stream[3];
            value <<= 8;
            value += stream[2];
            value <<= 8;
            value += stream[1];
            value <<= 8;
            value += stream[0];
            return value;
        }
        /// <summary>
        /// 函数功能:将字节数组转换成整数 
        /// </summary>
        /// <param name="stream">字节数组</param>
        /// <param name="startByte">起始位置</param>
        /// <returns>转换成的整数</returns>
        public static int ByteArrayToInt(byte[] stream,int startByte)
        {
            byte[] tempStream = new byte[4];
            // Copying four bytes from startByte throws ArgumentException when fewer than four
            // remain.
            Array.Copy(stream, startByte, tempStream, 0, 4);
            int value = tempStream[3];
            value <<= 8;
            value += tempStream[2];
            value <<= 8;
            value += tempStream[1];
            value <<= 8;
            value += tempStream[0];
            return value;
        }
        /// <summary>
        /// ToInt32
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static uint ByteArrayToUInt(byte[] stream)
        {
            // Same little-endian order as ByteArrayToInt but unsigned, so [0,0,0,0x80] gives
            // 2147483648.
            uint value = stream[3];
            value <<= 8;
            value += stream[2];
            value <<= 8;
            value += stream[1];
            value <<= 8;
            value += stream[0];
            return value;
        }
        /// <summary>
        /// ToInt32
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static uint ByteArrayToUInt(byte[] stream, int startByte)
        {
            // Copies four bytes from startByte, so at least four must remain or Array.Copy throws.
            byte[] tempStream = new byte[4];
            Array.Copy(stream, startByte, tempStream, 0, 4);
            uint value = tempStream[3];
            value <<= 8;
            value += tempStream[2];
            value <<= 8;
            value += tempStream[1];
            value <<= 8;
            value += tempStream[0];
            return value;
        }


        /// <summary>
        /// 函数功能:将整数转换为数组
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static byte[] IntegerToByteArray(int value)
        {
            // Inverse of ByteArrayToInt: 0x12345678 gives [0x78,0x56,0x34,0x12]. Masking makes -1
            // give four bytes of 0xFF.
            byte[] array = new byte[4];
            array[0] = (byte)((value) & 0xff);
            array[1] = (byte)((value >> 8) & 0xff);
            array[2] = (byte)((value >> 16) & 0xff);
            array[3] = (byte)((value >> 24) & 0xff);


            return array;
        }

        /// <summary>
        /// 函数功能:将整数转换为数组
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static byte[] IntegerToByteArray(uint value)
        {
            // Same byte order as the int overload, so the results agree for values up to
            // int.MaxValue.
            byte[] array = new byte[4];
            array[0] = (byte)((value) & 0xff);
            array[1] = (byte)((value >> 8) & 0xff);
            array[2] = (byte)((value >> 16) & 0xff);
            array[3] = (byte)((value >> 24) & 0xff);

            return array;
        }

        /// <summary>
        ///将Unicode字符串转为Utf8字符串
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string UnicodetoUtf8String(string str)
        {
            // Round-trips through UTF-8, so the result equals the input except that unpaired
            // surrogates come back as U+FFFD.
            byte[] utf8Bytes = Encoding.UTF8.GetBytes(str);
            return Encoding.UTF8.GetString(utf8Bytes);
            
        }
        /// <summary>
        /// 将DateTime转换为double
        /// </summary>
        /// <param name="time">需要转换的时间</param>
        /// <returns>UTC的时间戳由utc转换而来</returns>

        public static double ConvertDateTimeDouble(DateTime time)
        {
            // Mirrors ConvertIntDateTime using the same local-time epoch, so passing that method's
            // result back in returns the original seconds.
            System.DateTime startTime = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            return (time - startTime).TotalSeconds;
        }
        /// <summary>
        /// 将DateTime 转换为 int类型 
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static uint ConvertDateTimeInt(DateTime time)
        {
            System.DateTime startTime = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            // Casting to uint drops fractions of a second. For times before the epoch the
            // difference is negative, and C# leaves that conversion unspecified.
            return (uint)(time - startTime).TotalSeconds;
        }


        /// <summary>
        /// ToInt32 
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        public static uint ByteArrayToUInteger(byte[] array)
        {
            // Gives the same result as ByteArrayToUInt(byte[]): bytes 0 to 3 read as
            // little-endian.
            uint value = array[3];
            value <<= 8;
            value += array[2];
            value <<= 8;
            value += array[1];
            value <<= 8;
            value += array[0];


            return value;
        }
        /// <summary>
        /// 将Double类型，保留2位小数
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string DecimalStringFormat(double val)
        {
            // F2 rounds to two decimals and uses the current culture's separator, so 3.14159 gives
            // "3.14" (or "3,14" in some cultures) and 2 gives "2.00".
            return string.Format("{0:F2}", val);
        }
        /// <summary>
        /// 将Double类型转换为Int类型
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static int ConvertDoubleToInt(double val)
        {
            // The value is scaled to hundredths in decimal, so 0.29 gives 29, and truncated toward
            // zero: 12.345 gives 1234, and -1.999 gives -199.
            return (int)((decimal)val * 100);
        }
        //验证0-9
        public static bool IsNumber(string str)
        {
            // * also accepts an empty string, and $ also matches before a final newline, so "" and
            // "12\n" both give true. Only ASCII digits count.
            string pattern = @"^[0-9]*$";
            Regex regex = new Regex(pattern);
            return regex.IsMatch(str);

        }
        /// <summary>
        /// 将DateTime转换为时间戳
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static uint ConvertDateTimeByteArray(DateTime time)
        {
            // Computes the same seconds value as ConvertDateTimeInt; it returns a uint, not an
            // array.
            System.DateTime startTime = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            return (uint)(time - startTime).TotalSeconds;
        }


        public static int GetRandom()
        {
            using (var rng = new RNGCryptoServiceProvider())
            {
                byte[] buffer = new byte[1];
                // Redraws whenever the byte is 0xFF, so each result falls evenly in 0 to 254. The
                // generator is created and disposed on every call.
                do { rng.GetBytes(buffer); } while (buffer[0] == 0xFF);
                return buffer[0];
            }
        }
        /// <summary>
        /// 转换为byte类型
        /// </summary>
        /// <returns></returns>
        public static byte GetRandomToByte()
        {
            using (var rng = new RNGCryptoServiceProvider())
            {
                byte[] buffer = new byte[1];
                // Same draw as GetRandom, so the result lies in 0 to 254.
                do { rng.GetBytes(buffer); } while (buffer[0] == 0xFF);
                return buffer[0];
            }
        }

        /// <summary>
        /// 将普通字符串转化为Unicode的字节数组
        /// </summary>
        /// <param name="utfString"></param>
        /// <returns></returns>
        public static byte[] StringToBytes(string utfString)
        {
            // UTF-16 little-endian uses two bytes per character, so "A" gives [0x41,0x00].
            return Encoding.Unicode.GetBytes(utfString);
        }

        /// <summary>
        /// 将Unicode编码的byte数组，转化为str
        /// </summary>
        /// <param name="unicodeBytes"></param>
        /// <returns></returns>
        public static string BytesToString(byte[] unicodeBytes)
        {
            // Inverse of StringToBytes. An odd trailing byte decodes as U+FFFD.
            return Encoding.Unicode.GetString(unicodeBytes);
        }
        /// <summary>
        /// UTF8 Bytes转换String
        /// </summary>
        /// <param name="utf8Bytes"></param>
        /// <param name="startPos"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string UTF8BytesToString(byte[] utf8Bytes, int startPos, int length)
        {
            // The slice is not aligned to character boundaries, so a multi-byte sequence that is
            // cut in half decodes as U+FFFD.
            return Encoding.UTF8.GetString(GetSubByteArray(utf8Bytes, startPos, length));
        }
        /// <summary>
        /// 获取字节数组
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="startPos"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static byte[] GetSubByteArray(byte[] stream, int startPos, int length)
        {
            // Copies length bytes into a new array. Length 0 gives an empty array, and a range
            // past the end throws ArgumentException.
            byte[] dest = new byte[length];
            Array.Copy(stream, startPos, dest, 0, length);
            return dest;
        }

        /// <summary>
        /// 将整型转换成十六进制的字节
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static byte IntToHex(int val)
        {
            int high = val / 10;
            int low = val % 10;

            // Same packing as IntegerToHex, with the cast applied only at the end, so 37 gives
            // 0x37.
            return (byte)((high << 4) + low);
        }

    }
}
