using RegisterManagerLib.Meeting;
using Xunit;

namespace RegisterManager.Tests
{
    public class MyAESTests
    {
        [Fact]
        public void EncryptGivesAes128EcbBase64AndDecryptReversesIt()
        {
            // the value openssl enc -aes-128-ecb gives for the same key and text
            string cipher = MyAES.Encrypt("电子发票-2024", "0123456789abcdef");
            Assert.Equal("01+Uhc/Mjw+6H8FhJW3GWN9qp16OjsIVAL20ILSruUI=", cipher);
            Assert.Equal("电子发票-2024", MyAES.Decrypt(cipher, "0123456789abcdef"));
            Assert.Equal("ac84ee557c81e6c39e3ca56f5eb6dfed", MyAES.GetMD5("电子发票"));
        }
    }
}
