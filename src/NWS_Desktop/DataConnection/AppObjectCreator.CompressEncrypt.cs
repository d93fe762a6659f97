/*
 * Adds two private members to the partial AppObjectCreator: a routine that gzip-compresses a
 * serialized string and then password-encrypts it, and JSON settings that leave out default
 * values.
 */
using Google.Cloud.Firestore;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Dynamic;
using System.Security.Cryptography;
using System.Security.Policy;
using Ionic.Zip;
using System.Net.Http;

namespace NWS_Desktop.DataConnection
{
    public static partial class AppObjectCreator
    {
        private static string CompressEncryptAppData(string serializedString, string passwordString)
        {
            // Compression has to come before encryption, because encrypted output does not
            // compress.
            string compressedString = GzipStringCodec.Compress(serializedString);
            return EncryptionHelper.EncryptV2Argon2idGcm(compressedString, passwordString, "nWPAppData");
        }
        /// <summary>
        /// Members whose values equal their type's default are left out of the serialized JSON.
        /// </summary>
        private static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings
        {
            DefaultValueHandling = DefaultValueHandling.Ignore
        };
    }
}
