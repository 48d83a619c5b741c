/*
 * Tests UsbHidHelper's card calls, taking the card identity from READER_CARD_UID. The constructor
 * sets that variable before each test and Dispose clears it after. xUnit builds a new instance per
 * test, so each test starts with the same card in the field. Covered: serial numbers through three
 * calls, Mifare write and read-back, CPU card APDUs, in-reader triple-DES against TripleDESHelper,
 * config and user card life cycles, the beeper, and an empty field.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using QRCode_Reader.Helper;
using QRCode_Reader.Util;
using Xunit;

namespace QRCode_Reader.Tests
{
    /// <summary>
    /// Shares a serial xUnit collection with the other device test classes, because all of them
    /// change the same process-wide environment variables.
    /// </summary>
    [Collection("Stand-ins")]
    public class ReaderTests : IDisposable
    {
        /// <summary>
        /// Hex text of the 4-byte UID every serial number read is expected to return.
        /// </summary>
        private const string Uid = "04A1B2C3";
        /// <summary>
        /// Each test clones this key before passing ref key[0], so a callee writing into its
        /// argument cannot change what later tests use.
        /// </summary>
        private static readonly byte[] Key = Utils.HexStringToByteArray("0123456789ABCDEFFEDCBA9876543210");

        public ReaderTests()
        {
            Environment.SetEnvironmentVariable("READER_CARD_UID", Uid);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("READER_CARD_UID", null);
        }

        [Fact]
        public void SerialNumbers()
        {
            byte[] uid = new byte[10], packet = new byte[1];
            // CPU_Getsnr takes raw pointers rather than refs into managed arrays. Its buffers
            // therefore come from AllocHGlobal and are freed in the finally.
            IntPtr snr = Marshal.AllocHGlobal(10), buffer = Marshal.AllocHGlobal(1);
            try
            {
                Assert.Equal(0, UsbHidHelper.MF_Getsnr(0, 0x52, ref packet[0], ref uid[0]));
                // packet[0] holds the serial number's length, here 4, which bounds the hex
                // conversion.
                Assert.Equal(Uid, Utils.ByteArrayToHexString(uid, 0, packet[0]));

                uid = new byte[10];
                // GET_SNR takes its outputs in the other order: the uid first, then the length.
                Assert.Equal(0, UsbHidHelper.GET_SNR(0, 0, 0x26, 0, ref uid[0], ref packet[0]));
                Assert.Equal(Uid, Utils.ByteArrayToHexString(uid, 0, packet[0]));

                Assert.Equal(0, UsbHidHelper.CPU_Getsnr(0, 0x52, snr, buffer));
                // Marshal.ReadByte reads the length the call stored in buffer, and that many bytes
                // are copied from snr into uid.
                Marshal.Copy(snr, uid, 0, Marshal.ReadByte(buffer));
                Assert.Equal(Uid, Utils.ByteArrayToHexString(uid, 0, Marshal.ReadByte(buffer)));
            }
            finally
            {
                Marshal.FreeHGlobal(snr);
                Marshal.FreeHGlobal(buffer);
            }
        }

        [Fact]
        public void MifareBlocksWriteAndReadBack()
        {
            // 32 bytes valued 1 to 32, two 16-byte blocks starting at block 4.
            byte[] data = Enumerable.Range(0, 32).Select(i => (byte)(i + 1)).ToArray();
            byte[] read = new byte[32], snr = new byte[10];

            Assert.Equal(0, UsbHidHelper.API_PCDWrite(0, 0, 0, 4, 2, ref snr[0], ref data[0]));
            Assert.Equal(0, UsbHidHelper.API_PCDRead(0, 0, 0, 4, 2, ref snr[0], ref read[0]));
            Assert.Equal(data, read);
            // The write and read also fill snr with the card's serial number, whose first 4 bytes
            // match Uid.
            Assert.Equal(Uid, Utils.ByteArrayToHexString(snr, 0, 4));
            // Two blocks from 63 take in block 64 as well, and a count of 0 is also refused; both
            // give DEVICE_ERROR_OUT_OF_INDEX.
            Assert.Equal(UsbHidHelper.DEVICE_ERROR_OUT_OF_INDEX, UsbHidHelper.API_PCDRead(0, 0, 0, 63, 2, ref snr[0], ref read[0]));
            Assert.Equal(UsbHidHelper.DEVICE_ERROR_OUT_OF_INDEX, UsbHidHelper.API_PCDWrite(0, 0, 0, 4, 0, ref snr[0], ref data[0]));
        }

        [Fact]
        public void CpuCardApdus()
        {
            // A 5-byte command whose last byte asks for 8 bytes. The 10-byte buffer takes the
            // response in place: 8 data bytes, then status 90 00.
            byte[] first = { 0x00, 0x84, 0x00, 0x00, 0x08, 0, 0, 0, 0, 0 };
            byte[] second = (byte[])first.Clone();
            byte[] unknown = { 0x00, 0xCA, 0x00, 0x00, 0, 0 };
            byte[] select = { 0x00, 0xA4, 0x04, 0x00, 0x02, 0x3F, 0x00 };

            Assert.Equal(10, UsbHidHelper.TypeACPU_Transfer(5, ref first[0]));
            // The same command twice must give different data bytes.
            Assert.Equal(10, UsbHidHelper.TypeACPU_Transfer(5, ref second[0]));
            Assert.Equal(new byte[] { 0x90, 0x00 }, first.Skip(8));
            Assert.NotEqual(first.Take(8), second.Take(8));
            // An instruction the card does not handle gets only the 2-byte status 6D 00.
            Assert.Equal(2, UsbHidHelper.TypeACPU_Transfer(4, ref unknown[0]));
            Assert.Equal(new byte[] { 0x6D, 0x00 }, unknown.Take(2));
            // The 7-byte select gets 90 00 and no data.
            Assert.Equal(2, UsbHidHelper.TypeACPU_Transfer(7, ref select[0]));
            Assert.Equal(new byte[] { 0x90, 0x00 }, select.Take(2));
            // A length of 3 is shorter than the 4-byte command header and is refused.
            Assert.Equal(UsbHidHelper.DEVICE_ERROR_PARAMTER, UsbHidHelper.TypeACPU_Transfer(3, ref unknown[0]));
        }

        [Fact]
        public void Des3InTheReaderMatchesTripleDESHelper()
        {
            // Two 8-byte blocks. In ECB each block is enciphered alone, so the reader's 16-byte
            // result must equal the two TripleDESHelper results joined.
            byte[] source = Utils.HexStringToByteArray("00000000000000000011223344556677");
            byte[] cipher = new byte[16], plain = new byte[16];
            byte[] key = (byte[])Key.Clone();

            Assert.Equal(0, UsbHidHelper.DES3_Encrypt(ref key[0], ref source[0], 16, ref cipher[0]));
            Assert.Equal(TripleDESHelper.TripleDESEncryptorForECB("0000000000000000", Utils.ByteArrayToHexString(Key))
                + TripleDESHelper.TripleDESEncryptorForECB("0011223344556677", Utils.ByteArrayToHexString(Key)),
                Utils.ByteArrayToHexString(cipher));
            Assert.Equal(0, UsbHidHelper.DES3_Decrypt(ref key[0], ref cipher[0], 16, ref plain[0]));
            Assert.Equal(source, plain);
            // 12 is not a multiple of the 8-byte block size and is refused.
            Assert.Equal(UsbHidHelper.DEVICE_ERROR_PARAMTER, UsbHidHelper.DES3_Encrypt(ref key[0], ref source[0], 12, ref cipher[0]));

            // DES3_Encrypt_ConfigCard takes IntPtrs, so the arrays are pinned to keep their
            // addresses fixed during the call and freed in the finally. Its output in plain must
            // equal the cipher from DES3_Encrypt.
            GCHandle[] pins = { GCHandle.Alloc(key, GCHandleType.Pinned), GCHandle.Alloc(source, GCHandleType.Pinned), GCHandle.Alloc(plain, GCHandleType.Pinned) };
            try
            {
                Assert.Equal(0, UsbHidHelper.DES3_Encrypt_ConfigCard(pins[0].AddrOfPinnedObject(), pins[1].AddrOfPinnedObject(), 16, pins[2].AddrOfPinnedObject()));
                Assert.Equal(cipher, plain);
            }
            finally
            {
                foreach (GCHandle pin in pins)
                {
                    pin.Free();
                }
            }
        }

        [Fact]
        public void ConfigCard()
        {
            byte[] key = (byte[])Key.Clone();
            byte[] wrongKey = new byte[16];
            byte[] record = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();
            byte[] read = new byte[256];

            // Before any config card exists the read gives DEVICE_ERROR_DATA. A second create with
            // the same key and number gives DEVICE_ERROR_CMD_EXIST.
            Assert.Equal(UsbHidHelper.DEVICE_ERROR_DATA, UsbHidHelper.ReadConfigCard(ref read[0]));
            Assert.Equal(0, UsbHidHelper.CreateConfigCard(ref key[0], 3));
            Assert.Equal(UsbHidHelper.DEVICE_ERROR_CMD_EXIST, UsbHidHelper.CreateConfigCard(ref key[0], 3));
            Assert.Equal(0, UsbHidHelper.WriteConfigCard(ref record[0]));
            Assert.Equal(0, UsbHidHelper.ReadConfigCard(ref read[0]));
            Assert.Equal(record, read);
            // Recovery needs both the key and the number used at creation, 3. A zero key or the
            // number 4 is refused. Once recovered, writes fail with DEVICE_ERROR_DATA again.
            Assert.Equal(UsbHidHelper.DEVICE_ERROR_INVALID_DATA, UsbHidHelper.RecoveryConfigCard(ref wrongKey[0], 3));
            Assert.Equal(UsbHidHelper.DEVICE_ERROR_INVALID_DATA, UsbHidHelper.RecoveryConfigCard(ref key[0], 4));
            Assert.Equal(0, UsbHidHelper.RecoveryConfigCard(ref key[0], 3));
            Assert.Equal(UsbHidHelper.DEVICE_ERROR_DATA, UsbHidHelper.WriteConfigCard(ref record[0]));
        }

        [Fact]
        public void UserCard()
        {
            // Sixteen 0xFF bytes, the key the card is expected to hold before creation. Creating
            // with userKey as the current key therefore fails.
            byte[] blankKey = Enumerable.Repeat((byte)0xFF, 16).ToArray();
            byte[] userKey = (byte[])Key.Clone();
            byte[] record = Enumerable.Range(0, 256).Select(i => (byte)(255 - i)).ToArray();
            byte[] read = new byte[256];

            Assert.Equal(UsbHidHelper.DEVICE_ERROR_INVALID_DATA, UsbHidHelper.CreateUserCard(ref userKey[0], ref userKey[0], 1));
            Assert.Equal(0, UsbHidHelper.CreateUserCard(ref blankKey[0], ref userKey[0], 1));
            Assert.Equal(0, UsbHidHelper.WriteUserCard(ref userKey[0], 1, ref record[0]));
            Assert.Equal(0, UsbHidHelper.ReadUserCard(ref userKey[0], 1, ref read[0]));
            Assert.Equal(record, read);
            // Record 2 was never written, so it gives DEVICE_ERROR_NO_DATA. The blank key no
            // longer opens record 1 and gives DEVICE_ERROR_INVALID_DATA.
            Assert.Equal(UsbHidHelper.DEVICE_ERROR_NO_DATA, UsbHidHelper.ReadUserCard(ref userKey[0], 2, ref read[0]));
            Assert.Equal(UsbHidHelper.DEVICE_ERROR_INVALID_DATA, UsbHidHelper.ReadUserCard(ref blankKey[0], 1, ref read[0]));
            Assert.Equal(UsbHidHelper.DEVICE_ERROR_INVALID_DATA, UsbHidHelper.RecoveryUserCard(ref blankKey[0]));
            // Recovery works only with the user key. Afterwards a write with the blank key gives
            // DEVICE_ERROR_NO_DATA.
            Assert.Equal(0, UsbHidHelper.RecoveryUserCard(ref userKey[0]));
            Assert.Equal(UsbHidHelper.DEVICE_ERROR_NO_DATA, UsbHidHelper.WriteUserCard(ref blankKey[0], 1, ref record[0]));
        }

        [Fact]
        public void Beep()
        {
            Assert.Equal(0, UsbHidHelper.rf_beep(10));
            // A beep length of 0 is refused.
            Assert.Equal(UsbHidHelper.DEVICE_ERROR_PARAMTER, UsbHidHelper.rf_beep(0));
        }

        [Fact]
        public void NoCardInTheField()
        {
            byte[] buffer = new byte[256], snr = new byte[10], key = (byte[])Key.Clone();
            // Clearing the variable empties the field for this test only, and each card call then
            // gives DEVICE_ERROR_NO_DATA.
            Environment.SetEnvironmentVariable("READER_CARD_UID", null);

            Assert.Equal(UsbHidHelper.DEVICE_ERROR_NO_DATA, UsbHidHelper.MF_Getsnr(0, 0x52, ref buffer[0], ref snr[0]));
            Assert.Equal(UsbHidHelper.DEVICE_ERROR_NO_DATA, UsbHidHelper.API_PCDRead(0, 0, 0, 0, 1, ref snr[0], ref buffer[0]));
            Assert.Equal(UsbHidHelper.DEVICE_ERROR_NO_DATA, UsbHidHelper.TypeACPU_Transfer(5, ref buffer[0]));
            Assert.Equal(UsbHidHelper.DEVICE_ERROR_NO_DATA, UsbHidHelper.CreateConfigCard(ref key[0], 1));
            Assert.Equal(UsbHidHelper.DEVICE_ERROR_NO_DATA, UsbHidHelper.ReadUserCard(ref key[0], 1, ref buffer[0]));
        }
    }
}
