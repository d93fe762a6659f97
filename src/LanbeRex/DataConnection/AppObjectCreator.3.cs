using Google.Cloud.Firestore;
using LanbeRex.Helpers;
using LanbeRex.Models;
using LanbeRex.UI_Objects.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Dynamic;
using System.Security.Cryptography;
using System.Security.Policy;
using Ionic.Zip;
using System.Net.Http;

namespace LanbeRex.DataConnection
{
    public static partial class AppObjectCreator
    {
        private static string CompressEncryptAppData(string serializedString, string passwordString)
        {
            // Compress before encrypting: ciphertext looks random and would not shrink, so
            // reversing the order would lose the size saving. Reading the data back must decrypt
            // first, then decompress.
            string compressedString = StringCompressor.CompressGZip(serializedString);
            string encryptedString = EncryptionHelper.EncryptV2Argon2idGcm(compressedString, passwordString, "nWPAppData");
            return encryptedString;
        }
        /// <summary>
        /// Properties holding their default values are left out of the JSON, so readers must fall
        /// back to those same defaults when a property is absent.
        /// </summary>
        private static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings
        {
            DefaultValueHandling = DefaultValueHandling.Ignore
        };
    }
}
