// Test-only shim of Windows' data protection for Linux (see the project file).
using System.Text;

namespace System.Security.Cryptography
{
    public enum DataProtectionScope { CurrentUser, LocalMachine }

    public static class ProtectedData
    {
        private const int NonceSize = 12, TagSize = 16;

        public static byte[] Protect(byte[] userData, byte[] optionalEntropy, DataProtectionScope scope)
        {
            byte[] result = new byte[NonceSize + TagSize + userData.Length];
            Span<byte> nonce = result.AsSpan(0, NonceSize);
            RandomNumberGenerator.Fill(nonce);
            using var aes = new AesGcm(Key(optionalEntropy, scope), TagSize);
            aes.Encrypt(nonce, userData, result.AsSpan(NonceSize + TagSize), result.AsSpan(NonceSize, TagSize));
            return result;
        }

        /// <summary>Throws a CryptographicException when the entropy, scope or user differ, as DPAPI does.</summary>
        public static byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy, DataProtectionScope scope)
        {
            if (encryptedData.Length < NonceSize + TagSize)
                throw new CryptographicException("The data is not protected data.");
            byte[] result = new byte[encryptedData.Length - NonceSize - TagSize];
            using var aes = new AesGcm(Key(optionalEntropy, scope), TagSize);
            aes.Decrypt(encryptedData.AsSpan(0, NonceSize), encryptedData.AsSpan(NonceSize + TagSize), encryptedData.AsSpan(NonceSize, TagSize), result);
            return result;
        }

        private static byte[] Key(byte[] entropy, DataProtectionScope scope)
        {
            string owner = scope == DataProtectionScope.CurrentUser ? Environment.UserName : Environment.MachineName;
            byte[] ownerBytes = Encoding.UTF8.GetBytes(owner);
            byte[] material = new byte[ownerBytes.Length + (entropy?.Length ?? 0)];
            ownerBytes.CopyTo(material, 0);
            entropy?.CopyTo(material, ownerBytes.Length);
            return SHA256.HashData(material);
        }
    }
}
