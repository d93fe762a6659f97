// Stand-in for the maker's cloud functions: opens and seals the program's request payloads with the keys of its config.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace CloudFunctions
{
    /// <summary>The payload forms the program sends: "AG1" + Argon2id/AES-GCM, and the older Argon2id/AES-CBC token.</summary>
    internal static class Crypto
    {
        private const int SaltBytes = 16, NonceBytes = 12, TagBytes = 16, IvBytes = 16;

        private static byte[] Key(string password, byte[] salt) =>
            new Konscious.Security.Cryptography.Argon2id(Encoding.UTF8.GetBytes(password ?? string.Empty))
            { Salt = salt, DegreeOfParallelism = 2, Iterations = 1, MemorySize = 1000 }.GetBytes(32);

        private static byte[] Aad(string purpose) => Encoding.UTF8.GetBytes("NWS:AG1" + purpose);

        /// <summary>Null when the payload does not open with this key and purpose.</summary>
        public static string Open(string data, string password, string purpose)
        {
            try
            {
                if (string.IsNullOrEmpty(data) || string.IsNullOrEmpty(password) || !data.StartsWith("AG1", StringComparison.Ordinal)) return null;
                byte[] packed = Convert.FromBase64String(data.Substring(3));
                byte[] salt = packed[..SaltBytes], nonce = packed[SaltBytes..(SaltBytes + NonceBytes)];
                byte[] tag = packed[(SaltBytes + NonceBytes)..(SaltBytes + NonceBytes + TagBytes)], cipher = packed[(SaltBytes + NonceBytes + TagBytes)..];
                byte[] plain = new byte[cipher.Length];
                using (var gcm = new AesGcm(Key(password, salt), TagBytes)) gcm.Decrypt(nonce, cipher, tag, plain, Aad(purpose));
                return Encoding.UTF8.GetString(plain);
            }
            catch (Exception exception) when (exception is FormatException || exception is CryptographicException || exception is ArgumentException)
            {
                return null;
            }
        }

        public static string Seal(string text, string password, string purpose)
        {
            byte[] salt = RandomNumberGenerator.GetBytes(SaltBytes), nonce = RandomNumberGenerator.GetBytes(NonceBytes), tag = new byte[TagBytes];
            byte[] plain = Encoding.UTF8.GetBytes(text), cipher = new byte[plain.Length];
            using (var gcm = new AesGcm(Key(password, salt), TagBytes)) gcm.Encrypt(nonce, plain, cipher, tag, Aad(purpose));
            return "AG1" + Convert.ToBase64String(salt.Concat(nonce).Concat(tag).Concat(cipher).ToArray());
        }

        /// <summary>The older form: salt, IV and AES-CBC text in Base64. Null when it does not open.</summary>
        public static string OpenLegacy(string data, string password)
        {
            try
            {
                byte[] packed = Convert.FromBase64String(data ?? string.Empty);
                if (packed.Length <= SaltBytes + IvBytes || string.IsNullOrEmpty(password)) return null;
                using var aes = Aes.Create();
                aes.Key = Key(password, packed[..SaltBytes]);
                return Encoding.UTF8.GetString(aes.DecryptCbc(packed[(SaltBytes + IvBytes)..], packed[SaltBytes..(SaltBytes + IvBytes)]));
            }
            catch (Exception exception) when (exception is FormatException || exception is CryptographicException)
            {
                return null;
            }
        }

        /// <summary>The program's congregation code: the MD5 of the ID in lowercase hex with a dash after the third character.</summary>
        public static string CongregationCode(string congregationId) =>
            string.IsNullOrWhiteSpace(congregationId) ? string.Empty : Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(congregationId))).Insert(3, "-");

        /// <summary>The program's SHA-256 in uppercase hex.</summary>
        public static string Sha256Hex(string text) => string.IsNullOrEmpty(text) ? string.Empty : Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text)));
    }
}
