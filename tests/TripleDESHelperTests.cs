/*
 * Tests TripleDESHelper in two modes. ECB works on hex text with a 16-byte key written as 32 hex
 * characters. CBC works on byte arrays with a 24-byte key and an 8-byte IV. The ECB test checks
 * one known cipher. The CBC tests check padding to whole 8-byte blocks and that failures return
 * null instead of throwing.
 */
using System.Linq;
using System.Security.Cryptography;
using QRCode_Reader.Helper;
using Xunit;

namespace QRCode_Reader.Tests
{
    public class TripleDESHelperTests
    {
        private const string Key = "0123456789ABCDEFFEDCBA9876543210";
        private static readonly byte[] CbcKey = Enumerable.Range(1, 24).Select(i => (byte)(i * 7)).ToArray();
        private static readonly byte[] CbcIV = { 1, 2, 3, 4, 5, 6, 7, 8 };

        [Fact]
        public void EcbEncryptsOneBlockAndDecryptsItBack()
        {
            Assert.Equal("08D7B4FB629D0885", TripleDESHelper.TripleDESEncryptorForECB("0000000000000000", Key));
            Assert.Equal("0000000000000000", TripleDESHelper.TripleDESDecryptForECB("08D7B4FB629D0885", Key));
        }

        [Fact]
        public void EcbWithAKeyOfOddLengthThrows()
        {
            // 33 hex characters do not make a whole number of key bytes, and the call throws
            // CryptographicException.
            Assert.Throws<CryptographicException>(() => TripleDESHelper.TripleDESEncryptorForECB("0000000000000000", Key + "0"));
        }

        [Fact]
        public void CbcEncodesAndDecodesBackToThePlainTextsLength()
        {
            byte[] data = Enumerable.Range(0, 11).Select(i => (byte)i).ToArray();

            byte[] cipher = TripleDESHelper.Des3EncodeCBC(CbcKey, CbcIV, data);
            byte[] plain = TripleDESHelper.Des3DecodeCBC(CbcKey, CbcIV, cipher);

            // 11 bytes are padded to the next multiple of 8, which is 16, and decoding gives back
            // exactly the 11 bytes.
            Assert.Equal(16, cipher.Length);
            Assert.Equal(data, plain);
        }

        [Fact]
        public void CbcReturnsNullOnAWrongKeyOrAKeyOfInvalidSize()
        {
            byte[] cipher = TripleDESHelper.Des3EncodeCBC(CbcKey, CbcIV, new byte[] { 1, 2, 3 });
            byte[] wrongKey = CbcKey.Reverse().ToArray();

            // A wrong key on decode and a 5-byte key on encode both return null rather than
            // throwing.
            Assert.Null(TripleDESHelper.Des3DecodeCBC(wrongKey, CbcIV, cipher));
            Assert.Null(TripleDESHelper.Des3EncodeCBC(new byte[5], CbcIV, new byte[] { 1 }));
        }
    }
}
