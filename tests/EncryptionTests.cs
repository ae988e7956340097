/*
 * Checks the Encryption helpers with a fixed key made of the 32 bytes 1 to 32 and an IV made of
 * the 16 bytes 100 to 115. The tests cover a round trip through bytes and through hex text, the
 * refusal of empty, null or malformed input, and fixed expected hash values.
 */
using System;
using System.Linq;
using Autodesk.ProcessPower.Common;
using Xunit;

namespace PnPCommonMgd.Tests
{
    public class EncryptionTests
    {
        static readonly byte[] Key = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();
        static readonly byte[] IV = Enumerable.Range(100, 16).Select(i => (byte)i).ToArray();

        [Fact]
        public void TextIsEncryptedAndDecryptedBackWithAes()
        {
            byte[] cipher = Encryption.EncryptStringToBytes("Pump P-101", Key, IV);
            // The ten characters of text come back as 16 bytes of cipher.
            Assert.Equal(16, cipher.Length);
            Assert.Equal("Pump P-101", Encryption.DecryptStringFromBytes(cipher, Key, IV));

            string hex = Encryption.EncryptStringToString("Pump P-101", Key, IV);
            // The string form is the same bytes written as upper-case hex with no separators.
            Assert.Equal(BitConverter.ToString(cipher).Replace("-", ""), hex);
            Assert.Equal("Pump P-101", Encryption.DecryptStringFromString(hex, Key, IV));
            Assert.Equal("Pump P-101", Encryption.DecryptStringFromString("0x" + hex, Key, IV));
            Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", Encryption.ComputeHashString("abc"));
        }

        [Fact]
        public void EmptyInputsAndOddHexAreRefused()
        {
            // Empty text, a zero-length or null key and a null IV each throw
            // ArgumentNullException, so emptiness is treated like null.
            Assert.Throws<ArgumentNullException>(() => Encryption.EncryptStringToBytes("", Key, IV));
            Assert.Throws<ArgumentNullException>(() => Encryption.EncryptStringToBytes("a", new byte[0], IV));
            Assert.Throws<ArgumentNullException>(() => Encryption.EncryptStringToBytes("a", Key, null));
            Assert.Throws<ArgumentNullException>(() => Encryption.DecryptStringFromBytes(new byte[0], Key, IV));
            Assert.Throws<ArgumentNullException>(() => Encryption.DecryptStringFromBytes(new byte[16], null, IV));
            Assert.Throws<ArgumentNullException>(() => Encryption.DecryptStringFromBytes(new byte[16], Key, new byte[0]));
            // Three hex digits cannot make whole bytes, which gives an ArgumentException.
            Assert.Throws<ArgumentException>(() => Encryption.DecryptStringFromString("ABC", Key, IV));
        }

        [Fact]
        public void HashGuidIsTheMd5OfTheText()
        {
            Assert.Equal(new Guid("98500190-d23c-b04f-d696-3f7d28e17f72"), Encryption.ComputeHashGuid("abc"));
            // The same text always gives the same GUID, and changing one letter gives a different
            // one.
            Assert.Equal(Encryption.ComputeHashGuid("pump"), Encryption.ComputeHashGuid("pump"));
            Assert.NotEqual(Encryption.ComputeHashGuid("abc"), Encryption.ComputeHashGuid("abd"));
        }
    }
}
