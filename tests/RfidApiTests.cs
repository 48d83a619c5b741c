/*
 * Tests UsbHidHelper's identity card, link, hex and pass-through calls. Card content comes from
 * the file named by READER_SF_FILE: 256 bytes of UTF-16 text followed by 1024 bytes of photo data.
 * The first test checks that split, the text fields by index and the BMP the photo call writes.
 * The others cover serial and network link set-up, hex and ASCII conversion, the raw transfer
 * calls and factory settings.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using QRCode_Reader.Helper;
using QRCode_Reader.Util;
using Xunit;

namespace QRCode_Reader.Tests
{
    /// <summary>
    /// Runs serially with the other device test classes because it sets process-wide environment
    /// variables.
    /// </summary>
    [Collection("Stand-ins")]
    public class RfidApiTests
    {
        /// <summary>
        /// A 54-byte header plus 126 rows. Each row holds 102 pixels at 3 bytes, 306 bytes, padded
        /// to 308, the next multiple of 4.
        /// </summary>
        private const int BmpSize = 54 + 308 * 126;

        [Fact]
        public void IdCardTextAndPhoto()
        {
            // Fixed-width fields padded with spaces, widths 15, 1, 2, 8, 35, 18, 15, 8 and 8. That
            // is 110 characters, 220 bytes in UTF-16, within the 256-byte text part.
            string text = "\u5f20\u4e09".PadRight(15) + "1" + "01" + "19900101" + "\u5317\u4eac\u5e02".PadRight(35)
                + "11010519900101123X" + "\u516c\u5b89\u5c40".PadRight(15) + "20200101" + "20400101";
            byte[] card = new byte[256 + 1024];
            Utils.StringToBytes(text).CopyTo(card, 0);
            // One nonzero byte at the start of the photo part, so the split check shows the 1024
            // bytes arrive unchanged in wlt.
            card[256] = 0x57;
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, card);
            byte[] zw = new byte[256], wlt = new byte[1024];
            StringBuilder value = new StringBuilder { Capacity = 256 };
            try
            {
                Environment.SetEnvironmentVariable("READER_SF_FILE", path);
                // GetBmpPhoto writes photo.bmp in the working directory. Deleting it first makes
                // the size check see only this run's file.
                File.Delete("photo.bmp");

                Assert.Equal(0, UsbHidHelper.ReadSFContent(0, 0, 0, ref zw[0], ref wlt[0]));
                Assert.Equal(card.Take(256), zw);
                Assert.Equal(card.Skip(256), wlt);
                Assert.Equal(0, UsbHidHelper.GetCardInfoData(0, value));
                // Field 0 comes back without its padding spaces. Field 5 is the 18-character one.
                // With nine fields, 0 to 8, index 9 is out of range.
                Assert.Equal("\u5f20\u4e09", value.ToString());
                Assert.Equal(0, UsbHidHelper.GetCardInfoData(5, value));
                Assert.Equal("11010519900101123X", value.ToString());
                Assert.Equal(UsbHidHelper.DEVICE_ERROR_OUT_OF_INDEX, UsbHidHelper.GetCardInfoData(9, value));
                Assert.Equal(0, UsbHidHelper.GetBmpPhoto(0));
                Assert.Equal(BmpSize, new FileInfo("photo.bmp").Length);

                // With no file named, the read gives DEVICE_ERROR_NO_DATA.
                Environment.SetEnvironmentVariable("READER_SF_FILE", null);
                Assert.Equal(UsbHidHelper.DEVICE_ERROR_NO_DATA, UsbHidHelper.ReadSFContent(0, 0, 0, ref zw[0], ref wlt[0]));
            }
            finally
            {
                File.Delete(path);
                File.Delete("photo.bmp");
            }
        }

        [Fact]
        public void UnpackFillsABlankBmp()
        {
            byte[] bmp = new byte[BmpSize];

            // An all-zero photo still unpacks to a full BMP. The asserts check the little-endian
            // size at offset 2, width at 18 and height at 22, and 0xFF in every byte after the
            // 54-byte header.
            Assert.Equal(0, UsbHidHelper.unpack(new byte[1024], bmp, 0));
            Assert.Equal("BM", Encoding.ASCII.GetString(bmp, 0, 2));
            Assert.Equal(BmpSize, Utils.ByteArrayToInt(bmp, 2));
            Assert.Equal(102, Utils.ByteArrayToInt(bmp, 18));
            Assert.Equal(126, Utils.ByteArrayToInt(bmp, 22));
            Assert.All(bmp.Skip(54), b => Assert.Equal(0xFF, b));
        }

        [Fact]
        public void SerialAndNetworkLinks()
        {
            // Null-terminated address text. The three-part address gives
            // DEVICE_ERROR_INVALID_ADDR, and port 0 gives DEVICE_ERROR_PARAMTER.
            byte[] local = Encoding.ASCII.GetBytes("127.0.0.1\0");
            byte[] bad = Encoding.ASCII.GetBytes("127.0.0\0");

            Assert.Equal(0, UsbHidHelper.com_init(1, 115200));
            Assert.Equal(0, UsbHidHelper.com_exit());
            // 115200 baud is accepted and 1200 is refused.
            Assert.Equal(UsbHidHelper.DEVICE_ERROR_PARAMTER, UsbHidHelper.com_init(1, 1200));
            Assert.Equal(0, UsbHidHelper.Net_Connect(ref local[0], 6000, ref local[0], 6001));
            Assert.Equal(0, UsbHidHelper.Net_Exit());
            Assert.Equal(UsbHidHelper.DEVICE_ERROR_INVALID_ADDR, UsbHidHelper.Net_Connect(ref local[0], 6000, ref bad[0], 6001));
            Assert.Equal(UsbHidHelper.DEVICE_ERROR_PARAMTER, UsbHidHelper.Net_Connect(ref local[0], 0, ref local[0], 6001));
        }

        [Fact]
        public void HexAndAsciiInTheReadersApi()
        {
            byte[] hex = { 0x0A, 0xFF, 0x1B }, ascii = new byte[6], back = new byte[3];
            byte[] notHex = Encoding.ASCII.GetBytes("0G");

            // Each byte becomes two upper-case hex characters, so 3 bytes fill the 6-byte ascii
            // buffer; a_hex reverses this.
            Assert.Equal(0, UsbHidHelper.hex_a(ref hex[0], ref ascii[0], 3));
            Assert.Equal("0AFF1B", Encoding.ASCII.GetString(ascii));
            Assert.Equal(0, UsbHidHelper.a_hex(ref ascii[0], ref back[0], 6));
            Assert.Equal(hex, back);
            // 'G' is not a hex digit, and an odd length of 5 leaves half a byte, so both are
            // refused.
            Assert.Equal(UsbHidHelper.DEVICE_ERROR_PARAMTER, UsbHidHelper.a_hex(ref notHex[0], ref back[0], 2));
            Assert.Equal(UsbHidHelper.DEVICE_ERROR_PARAMTER, UsbHidHelper.a_hex(ref ascii[0], ref back[0], 5));
        }

        [Fact]
        public void PassThroughAndFactorySetting()
        {
            byte[] data = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
            byte[] output = new byte[300], uid = new byte[10], result = new byte[16];
            int outLength = 0;

            // A 5-byte transfer echoes the same 5 bytes with outLength 5. 256 bytes gives
            // DEVICE_ERROR_DATA_TOO_LONG.
            Assert.Equal(0, UsbHidHelper.ReaderTransfer(0, ref data[0], 5, ref output[0], ref outLength));
            Assert.Equal(5, outLength);
            Assert.Equal(data.Take(5), output.Take(5));
            Assert.Equal(UsbHidHelper.DEVICE_ERROR_DATA_TOO_LONG, UsbHidHelper.ReaderTransfer(0, ref output[0], 256, ref output[0], ref outLength));

            // InCmdFormContraler returns the card's UID, so the variable is set for this call only
            // and cleared in the finally.
            Environment.SetEnvironmentVariable("READER_CARD_UID", "04A1B2C3");
            try
            {
                Assert.Equal(0, UsbHidHelper.InCmdFormContraler(0, ref data[0], ref uid[0], ref output[0]));
            }
            finally
            {
                Environment.SetEnvironmentVariable("READER_CARD_UID", null);
            }
            Assert.Equal("04A1B2C3", Utils.ByteArrayToHexString(uid, 0, 4));
            Assert.Equal(data, output.Take(16));
            // Returns the same 16 bytes the previous call took in.
            Assert.Equal(0, UsbHidHelper.InResultFormContraler(0, ref result[0]));
            Assert.Equal(data, result);

            Assert.Equal(0, UsbHidHelper.ReaderFactorySetting(0, 1));
            // A negative setting is refused.
            Assert.Equal(UsbHidHelper.DEVICE_ERROR_PARAMTER, UsbHidHelper.ReaderFactorySetting(0, -1));
        }
    }
}
