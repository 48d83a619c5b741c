/*
 * Tests the conversions in Utils: hex text and byte arrays, text encodings, little-endian
 * integers, decimal-digit bytes, Unix timestamps, MD5 digests, number checks, money formatting and
 * random bytes. Several asserts fix behaviour the method names alone would not show, such as when
 * IsHexNumber returns true and how ConvertDoubleToInt scales.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using QRCode_Reader.Util;
using Xunit;

namespace QRCode_Reader.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void HexTextAndByteArrays()
        {
            byte[] bytes = { 0x0A, 0xFF, 0x1B, 0x00 };

            // A leading lower-case 0x is dropped before the digit pairs are parsed.
            Assert.Equal(new byte[] { 0x1A, 0x2B }, Utils.HexStringToByteArray("0x1A2B"));
            Assert.Equal("0AFF1B00", Utils.ByteArrayToHexString(bytes));
            Assert.Equal("FF1B", Utils.ByteArrayToHexString(bytes, 1, 2));
            // The requested length of 10 is clipped to the 2 bytes left from index 2.
            Assert.Equal("1B00", Utils.ByteArrayToString(bytes, 2, 10));
            Assert.Equal(new byte[] { 0xFF, 0x1B }, Utils.GetSubByteArray(bytes, 1, 2));
            // IsHexNumber gives false for text made only of hex digits and true when a character
            // such as a space or G falls outside them.
            Assert.False(Utils.IsHexNumber("09afAF"));
            Assert.True(Utils.IsHexNumber("12 G4"));
        }

        [Fact]
        public void HexTextEdgeCases()
        {
            // null gives an empty array and an odd length throws ArgumentException. An upper-case
            // 0X is not taken as a prefix and throws FormatException.
            Assert.Empty(Utils.HexStringToByteArray(null));
            Assert.Throws<ArgumentException>(() => Utils.HexStringToByteArray("ABC"));
            Assert.Throws<FormatException>(() => Utils.HexStringToByteArray("0X1A"));
            Assert.Equal(string.Empty, Utils.ByteArrayToHexString(new byte[0]));
            // Reading past the array's end throws IndexOutOfRangeException in the hex conversion
            // and ArgumentException in GetSubByteArray.
            Assert.Throws<IndexOutOfRangeException>(() => Utils.ByteArrayToHexString(new byte[] { 1 }, 0, 2));
            Assert.Throws<ArgumentException>(() => Utils.GetSubByteArray(new byte[] { 1 }, 0, 2));
        }

        [Fact]
        public void TextEncodings()
        {
            // ASCII encoding turns the non-ASCII character into '?', 0x3F.
            Assert.Equal(new byte[] { 0x41, 0x3F }, Utils.ASCStringToByteArray("A\u00e9"));
            Assert.Equal(new byte[] { 0x41, 0x42 }, Utils.GetStringASCII("AB"));
            Assert.Equal("AB", Utils.ByteArrayTOAscallString(new byte[] { 0x41, 0x42 }));
            Assert.Equal("A", Utils.GetUnicodeString("4100"));
            // UTF-16 little-endian, two bytes per character with the low byte first, so A is 41
            // 00.
            Assert.Equal(new byte[] { 0x41, 0x00, 0x2D, 0x4E }, Utils.StringToBytes("A\u4e2d"));
            Assert.Equal("A\u4e2d", Utils.BytesToString(new byte[] { 0x41, 0x00, 0x2D, 0x4E }));
            // Decodes 3 bytes from index 1, the UTF-8 form of one character.
            Assert.Equal("\u4e2d", Utils.UTF8BytesToString(new byte[] { 0x41, 0xE4, 0xB8, 0xAD }, 1, 3));
            // A lone high surrogate has no UTF-8 form and comes back as U+FFFD.
            Assert.Equal("\u4e2d\ufffd", Utils.UnicodetoUtf8String("\u4e2d\ud800"));
        }

        [Fact]
        public void LittleEndianIntegersAndBcd()
        {
            // Little-endian reads: from index 1, bytes 78 56 34 92 give 0x92345678, which is
            // negative as an int; from index 0 the first four give 0x345678EE.
            byte[] stream = { 0xEE, 0x78, 0x56, 0x34, 0x92 };

            Assert.Equal(0x12345678, Utils.ByteArrayToInt(new byte[] { 0x78, 0x56, 0x34, 0x12 }));
            Assert.Equal(unchecked((int)0x92345678), Utils.ByteArrayToInt(stream, 1));
            Assert.Equal(0x345678EEu, Utils.ByteArrayToUInt(stream));
            Assert.Equal(0x92345678u, Utils.ByteArrayToUInt(stream, 1));
            Assert.Equal(0x345678EEu, Utils.ByteArrayToUInteger(stream));
            Assert.Equal(new byte[] { 0x78, 0x56, 0x34, 0x92 }, Utils.IntegerToByteArray(unchecked((int)0x92345678)));
            Assert.Equal(new byte[] { 0x78, 0x56, 0x34, 0x92 }, Utils.IntegerToByteArray(0x92345678u));
            // Decimal digits go into hex nibbles, 45 becoming 0x45, and HexToInteger reverses
            // this.
            Assert.Equal(0x45, Utils.IntegerToHex(45));
            Assert.Equal(0x45, Utils.IntToHex(45));
            Assert.Equal(45, Utils.HexToInteger(0x45));
            // From index 2 only 3 bytes remain, fewer than the 4 an int needs.
            Assert.Throws<ArgumentException>(() => Utils.ByteArrayToInt(stream, 2));
        }

        [Fact]
        public void DatesAndUnixTimestamps()
        {
            // A Unix time with a fraction of a second. The double conversion keeps the .75 to 3
            // places, while the int and byte-array conversions drop it.
            DateTime local = Utils.ConvertIntDateTime(1700000000.75);

            Assert.Equal("2024-03-05 07:08:09", Utils.DateTimeFormatString(new DateTime(2024, 3, 5, 7, 8, 9)));
            Assert.Equal(TimeSpan.FromDays(1), Utils.ConvertIntDateTime(86400) - Utils.ConvertIntDateTime(0));
            Assert.Equal(1700000000.75, Utils.ConvertDateTimeDouble(local), 3);
            Assert.Equal(1700000000u, Utils.ConvertDateTimeInt(local));
            Assert.Equal(1700000000u, Utils.ConvertDateTimeByteArray(local));
        }

        [Fact]
        public void MD5DigestOf16Or32Characters()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Utils.MD5Encrypt("abc", 32));
            // The 16-character form is characters 8 to 23 of the 32-character digest, and a length
            // of 8 gives an empty string.
            Assert.Equal("3cd24fb0d6963f7d", Utils.MD5Encrypt("abc", 16));
            Assert.Equal(string.Empty, Utils.MD5Encrypt("abc", 8));
        }

        [Fact]
        public void NumberChecksAndMoneyFormat()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // The invariant culture is set around the call so the separator is '.', and the
            // thread's own culture is restored in the finally.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                Assert.Equal("3.14", Utils.DecimalStringFormat(3.14159));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            Assert.True(Utils.IsNumber("0123"));
            // An empty string counts as a number.
            Assert.True(Utils.IsNumber(string.Empty));
            Assert.False(Utils.IsNumber("12a"));
            // Results are the value times 100 with further decimals dropped: 12.345 gives 1234 and
            // -1.999 gives -199. 0.29 gives 29 even though 0.29 * 100 in binary floating point is
            // just under 29.
            Assert.Equal(29, Utils.ConvertDoubleToInt(0.29));
            Assert.Equal(1234, Utils.ConvertDoubleToInt(12.345));
            Assert.Equal(-199, Utils.ConvertDoubleToInt(-1.999));
        }

        [Fact]
        public void RandomBytesStayBelowFF()
        {
            // 2000 draws of each kind. Every value must stay within 0 to 0xFE, and more than 100
            // distinct values show the draws do not repeat a few.
            int[] ints = Enumerable.Range(0, 2000).Select(i => Utils.GetRandom()).ToArray();
            byte[] bytes = Enumerable.Range(0, 2000).Select(i => Utils.GetRandomToByte()).ToArray();

            Assert.All(ints, v => Assert.InRange(v, 0, 0xFE));
            Assert.All(bytes, v => Assert.NotEqual(0xFF, v));
            Assert.True(ints.Distinct().Count() > 100);
            Assert.True(bytes.Distinct().Count() > 100);
        }
    }
}
