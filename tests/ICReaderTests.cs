/*
 * Tests the reader's bootloader calls and Sleep through UsbHidHelper. The upgrade test follows the
 * order an update needs: open the link, read the bootloader version, erase the application flash,
 * write the image in pieces, verify it by length and byte sum, switch to the application, close.
 * The error test checks the codes returned for an out-of-range write, a wrong sum, a too-small
 * version buffer and a closed link.
 */
using System.Diagnostics;
using System.Linq;
using System.Text;
using QRCode_Reader.Helper;
using Xunit;

namespace QRCode_Reader.Tests
{
    /// <summary>
    /// Classes in the same xUnit collection run one after another, not in parallel, which these
    /// tests need because they open and close the same link and set process-wide environment
    /// variables.
    /// </summary>
    [Collection("Stand-ins")]
    public class ICReaderTests
    {
        private const byte Addr = 0;

        [Fact]
        public void FirmwareUpgradeThroughTheBootloader()
        {
            // 300 bytes, each i*31 cut to a byte, written in two chunks: 200 bytes at 0x1000, then
            // 100 bytes from image[200] at 0x1000 + 200.
            byte[] image = Enumerable.Range(0, 300).Select(i => (byte)(i * 31)).ToArray();
            // CheckBootloader is expected to match this sum of all byte values over the written
            // length.
            uint sum = (uint)image.Sum(b => b);
            byte[] version = new byte[64];
            byte length = 0;

            Assert.Equal(0, UsbHidHelper.USBHidInitCommunicate());
            Assert.Equal(0, UsbHidHelper.GetBootladerVersion(Addr, ref version[0], ref length, (byte)version.Length));
            Assert.Contains("bootloader", Encoding.ASCII.GetString(version, 0, length));
            Assert.Equal(0, UsbHidHelper.EarseFlashApp(Addr));
            Assert.Equal(0, UsbHidHelper.WriteFlash(Addr, 0x1000, ref image[0], 200));
            Assert.Equal(0, UsbHidHelper.WriteFlash(Addr, 0x1000 + 200, ref image[200], 100));
            Assert.Equal(0, UsbHidHelper.CheckBootloader(Addr, 0x1000, (uint)image.Length, sum));
            Assert.Equal(0, UsbHidHelper.SwitchApp(Addr));
            Assert.Equal(0, UsbHidHelper.USBHidExitCommunicate());
        }

        [Fact]
        public void BootloaderErrors()
        {
            byte[] data = { 1, 2, 3, 4 };
            byte[] version = new byte[4];
            byte length = 0;

            Assert.Equal(0, UsbHidHelper.USBHidInitCommunicate());
            // A 4-byte version buffer is too small for the version text, so the call gives
            // DEVICE_ERROR_OUT_OF_SIZE.
            Assert.Equal(UsbHidHelper.DEVICE_ERROR_OUT_OF_SIZE, UsbHidHelper.GetBootladerVersion(Addr, ref version[0], ref length, 4));
            Assert.Equal(0, UsbHidHelper.EarseFlashApp(Addr));
            // Four bytes from 0x10000 - 2 would end 2 bytes past 0x10000, so the write is refused
            // with 1. The write at 0 then succeeds.
            Assert.Equal(1, UsbHidHelper.WriteFlash(Addr, 0x10000 - 2, ref data[0], 4));
            Assert.Equal(0, UsbHidHelper.WriteFlash(Addr, 0, ref data[0], 4));
            // Bytes 1 to 4 sum to 10, so 11 fails, and after a failed check SwitchApp is expected
            // to return 1.
            Assert.Equal(1, UsbHidHelper.CheckBootloader(Addr, 0, 4, 11));
            Assert.Equal(1, UsbHidHelper.SwitchApp(Addr));
            // Over 5 bytes the fifth, never written since the erase, counts as 0xFF, so the sum is
            // 10 + 0xFF.
            Assert.Equal(0, UsbHidHelper.CheckBootloader(Addr, 0, 5, 10 + 0xFF));
            Assert.Equal(0, UsbHidHelper.USBHidExitCommunicate());

            // After the link is closed, a second exit and the version read give
            // DEVICE_ERROR_NO_CONNECT, and the other calls give 1.
            Assert.Equal(UsbHidHelper.DEVICE_ERROR_NO_CONNECT, UsbHidHelper.USBHidExitCommunicate());
            Assert.Equal(UsbHidHelper.DEVICE_ERROR_NO_CONNECT, UsbHidHelper.GetBootladerVersion(Addr, ref version[0], ref length, 4));
            Assert.Equal(1, UsbHidHelper.EarseFlashApp(Addr));
            Assert.Equal(1, UsbHidHelper.WriteFlash(Addr, 0, ref data[0], 4));
            Assert.Equal(1, UsbHidHelper.CheckBootloader(Addr, 0, 5, 10 + 0xFF));
            Assert.Equal(1, UsbHidHelper.SwitchApp(Addr));
        }

        [Fact]
        public void SleepBlocksForAtLeastTheTimeAsked()
        {
            // Only a lower bound is checked, since scheduling can make the wait longer.
            Stopwatch watch = Stopwatch.StartNew();
            UsbHidHelper.Sleep(150);
            Assert.True(watch.ElapsedMilliseconds >= 150, watch.ElapsedMilliseconds + " ms");
        }
    }
}
