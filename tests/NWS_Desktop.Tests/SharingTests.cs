using NWS_Desktop.Helpers;
using Xunit;

namespace NWS_Desktop.Tests
{
    public class SharingTests
    {
        private const string Purpose = "shared-data";

        [Fact]
        public void Shared_data_encrypted_by_one_device_is_read_by_another_with_the_same_key()
        {
            string sent = EncryptionHelper.EncryptV2Argon2idGcm("{\"log\":\"Anna Berg changed\"}", "congregation-key", Purpose);

            var received = EncryptionHelper.DecryptArgon2idAES256_Auto(sent, "congregation-key", Purpose);

            Assert.True(received.IsSuccess());
            Assert.Equal("{\"log\":\"Anna Berg changed\"}", received.Value);
        }

        [Theory]
        [InlineData("other-key", Purpose)]
        [InlineData("congregation-key", "app-data")]
        public void Shared_data_does_not_open_with_another_key_or_purpose(string key, string purpose)
        {
            string sent = EncryptionHelper.EncryptV2Argon2idGcm("secret", "congregation-key", Purpose);

            Assert.False(EncryptionHelper.DecryptArgon2idAES256_Auto(sent, key, purpose).IsSuccess());
        }
    }
}
