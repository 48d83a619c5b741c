/*
 * Prints the card's serial number, one Mifare block and the triple-DES of that block's first 8
 * bytes, then beeps. Each device call returns 0 on success, and the first nonzero code goes
 * through Fail, giving exit code 1. A wrong argument count gives exit code 2. The link is closed
 * in the finally, so every path after a successful open closes it.
 */
using System;
using QRCode_Reader.Configer;
using QRCode_Reader.Helper;
using QRCode_Reader.Util;

namespace QRCode_Reader.Example
{
    /// <summary>
    /// Reads the card in the field as the rest of the reader's client does: its serial number and the
    /// Mifare block at MfStartBlock, whose first 8 bytes it encrypts under CpuKey.
    /// </summary>
    internal class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: QRCode_Reader.Example.exe MfStartBlock CpuKey");
                return 2;
            }
            // The block number is decimal text and the key is hex text. With key
            // 0123456789ABCDEFFEDCBA9876543210 and a block whose first 8 bytes are zero, the
            // cipher printed is 08D7B4FB629D0885.
            DeviceOper31FormCfgParameters parameters = new DeviceOper31FormCfgParameters
            {
                MfStartBlock = args[0],
                CpuKey = args[1]
            };
            // packet[0] receives the serial number's length, which bounds how many uid bytes are
            // printed. block holds the single 16-byte block read. Passing ref to element 0 lets
            // the callee write into the array from its start.
            byte[] packet = new byte[1], uid = new byte[10], snr = new byte[10], block = new byte[16];

            int result = UsbHidHelper.USBHidInitCommunicate();
            if (result != 0)
            {
                return Fail("USBHidInitCommunicate", result);
            }
            try
            {
                result = UsbHidHelper.MF_Getsnr(0, 0x52, ref packet[0], ref uid[0]);
                if (result != 0)
                {
                    return Fail("MF_Getsnr", result);
                }
                Console.WriteLine("serial number: " + Utils.ByteArrayToHexString(uid, 0, packet[0]));

                // byte.Parse throws on text that is not a whole number from 0 to 255; the
                // exception leaves Main, but the finally still closes the link. The count of 1
                // reads one block.
                result = UsbHidHelper.API_PCDRead(0, 0, 0, byte.Parse(parameters.MfStartBlock), 1, ref snr[0], ref block[0]);
                if (result != 0)
                {
                    return Fail("API_PCDRead", result);
                }
                Console.WriteLine("block " + parameters.MfStartBlock + ": " + Utils.ByteArrayToHexString(block));
                // Only the first 8 bytes, 16 hex characters, are enciphered, which is one 3DES
                // block.
                Console.WriteLine("3DES of its first 8 bytes: "
                    + TripleDESHelper.TripleDESEncryptorForECB(Utils.ByteArrayToHexString(block, 0, 8), parameters.CpuKey));

                result = UsbHidHelper.rf_beep(10);
                if (result != 0)
                {
                    return Fail("rf_beep", result);
                }
                return 0;
            }
            finally
            {
                UsbHidHelper.USBHidExitCommunicate();
            }
        }

        /// <summary>
        /// Writes the failing call's name and its code to stderr and returns 1, so Main can return
        /// it in one statement.
        /// </summary>
        private static int Fail(string call, int result)
        {
            Console.Error.WriteLine(call + " failed: device error " + result);
            return 1;
        }
    }
}
