/*
 * Checks GARRETRAEncryption: Encrypt marks its output with a prefix and returns already marked
 * text unchanged, and Decrypt gives back the plain text, non-ASCII characters included.
 */
using GARRETRA.EC.Utilities.Misc;
using Xunit;

namespace Tests.Utilities
{
    public class EncryptionTests
    {
        [Fact]
        public void DecryptReversesEncrypt()
        {
            string secret = GARRETRAEncryption.Encrypt("s3cret!");
            Assert.StartsWith("{garretra002}", secret);
            Assert.NotEqual("s3cret!", secret);
            Assert.Equal(secret, GARRETRAEncryption.Encrypt(secret));
            Assert.Equal("s3cret!", GARRETRAEncryption.Decrypt(secret));
            Assert.Equal("pässwörd", GARRETRAEncryption.Decrypt(GARRETRAEncryption.Encrypt("pässwörd")));
        }
    }
}
