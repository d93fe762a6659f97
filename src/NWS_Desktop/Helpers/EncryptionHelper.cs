/*
 * Encrypts, decrypts and hashes the app's strings. Shared congregation data and app data are
 * gzip-compressed and then sealed with AES-GCM under an Argon2id-derived key, in an "AG1"-prefixed
 * Base64 format whose AAD binds the version and a purpose label, so a payload written for one
 * purpose fails to open under another. All decryption enters through DecryptArgon2idAES256_Auto:
 * AG1 payloads go to the GCM reader, and anything else goes down a chain of older readers, each
 * passing to the next on any exception, until the last returns the sentinel "RESULT_WAS_EMPTY".
 * Alongside these sit current-user DPAPI protection, hex hash helpers, and AES-GCM JSON payloads
 * under a caller-supplied 32-byte key, carried as Base64url fields or dot-joined tokens, with keys
 * moved by RSA-OAEP or agreed by X25519 plus HKDF. Most paths report failure through CryptoResult
 * values or sentinel strings rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace NWS_Desktop.Helpers;

public static class EncryptionHelper
{
	/// <summary>
	/// Purpose labels passed as the purpose argument. They end up in the GCM AAD, so decrypting
	/// with a different label than the one used to encrypt fails authentication even when the
	/// password is right.
	/// </summary>
	public const string AadLocalData = "localData";
	public const string AadNwsSharedData = "nWSSharedData";
	public const string AadNwpAppData = "nWPAppData";
	public const string AadNwpClientMessaging = "nWPClientMessaging";
	public const string AadPublicSpeakerSharing = "publicSpeakerSharing";
	public const string AadLicenseKey = "licenseKey";
	public const string AadRequestToken = "requestToken";
	public const string AadEmail = "email";
	public const string AadFirstName = "firstName";
	/// <summary>
	/// Argon2id and GCM sizes for the AG1 format. Changing any of the Argon2id values changes the
	/// derived key, and existing AG1 payloads would then no longer decrypt. The fixed header is 16
	/// salt + 12 nonce + 16 tag = 44 bytes.
	/// </summary>
	private const int AyArgon2MemoryKiB = 1000;
	private const int AyArgon2Iterations = 1;
	private const int AyArgon2Lanes = 2;
	private const int AyArgon2OutputBytes = 32;
	private const int AyArgon2SaltBytes = 16;
	private const int AyGcmNonceBytes = 12;
	private const int AyGcmTagBytes = 16;
	/// <summary>
	/// Sizes read by EncryptArgon2idAES256 and the older decrypt chain. They must match what the
	/// stored data was written with, because the readers slice salt and IV at these offsets: 16
	/// bytes of salt, then 16 of IV.
	/// </summary>
	private const int AyLegacyArgon2MemoryKiB = 1000;
	private const int AyLegacyArgon2Iterations = 1;
	private const int AyLegacyArgon2Lanes = 2;
	private const int AyLegacyArgon2OutputBytes = 32;
	private const int AyLegacyArgon2SaltBytes = 16;
	private const int AyLegacyArgon2IvBytes = 16;
	/// <summary>
	/// 256 / 8 gives the 32-byte key for both PBKDF2 readers. DecryptArgon2idAES256OldOldOld uses
	/// 100100 iterations and DecryptArgon2idAES256OldOld uses 100.
	/// </summary>
	private const int AyMicrosoftPbkdf2KeyBits = 256;
	private const int AyMicrosoftPbkdf2Iterations = 100100;
	private const int AyMicrosoftRfcPbkdf2Iterations = 100;

	/// <summary>
	/// Checks the transfer key, the congregation ID format and the web app key in that order, logs
	/// which one failed and returns a failure rather than throwing. The password handed to Argon2id
	/// is not any one of these values but the uppercase 64-character SHA-256 hex of all three
	/// joined together.
	/// </summary>
	public static CryptoResult CompressEncryptSharedData(CongregationDataViewModel _nwsDataObject, string congregationID, string serializedString)
	{
		if (string.IsNullOrWhiteSpace(_nwsDataObject.Settings.TransferKey))
		{
			DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, nameof(CompressEncryptSharedData), () => new { Reason = "TransferKeyMissing" });
			return CryptoResult.Failure("Tried to encrypt shared data with transfer key of '' or null.");
		}

		if (!HelperMethods.IsValidCongregationId(congregationID))
		{
			DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, nameof(CompressEncryptSharedData), () => new { Reason = "InvalidCongregationIdFormat" });
			return CryptoResult.Failure("Tried to encrypt shared data with invalid congregation id: " + congregationID);
		}

		if (string.IsNullOrWhiteSpace(_nwsDataObject.Config.WebAppKey))
		{
			DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, nameof(CompressEncryptSharedData), () => new { Reason = "WebAppKeyMissing" });
			return CryptoResult.Failure("Tried to encrypt shared data with WebAppKey of '' or null.");
		}

		try
		{
			// The order is congregation ID, then WebAppKey, then TransferKey.
			// DecryptDecompressSharedData joins them in the same order; any other order gives a
			// different hex string and the GCM tag check fails.
			string key = Sha256Hex(congregationID + _nwsDataObject.Config.WebAppKey + _nwsDataObject.Settings.TransferKey);
			// The compressed result is a string, which EncryptV2Argon2idGcm encrypts as UTF-8
			// text. Decryption must therefore decompress after decrypting.
			var dataString = GzipStringCodec.Compress(serializedString);
			var encrypted = EncryptV2Argon2idGcm(dataString, key, AadNwsSharedData);
			return CryptoResult.Success(encrypted);
		}
		catch (Exception ex)
		{
			DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, nameof(CompressEncryptSharedData), () => new { Failure = DiagnosticLogHelper.CaptureFailure(ex) });
			// Concatenating ex gives its ToString, so the message carries the full exception text,
			// not only the UI string.
			return CryptoResult.Failure(_nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + " Type: " + ex.GetType() + " Error: " + ex + " - CONTACT SUPPORT - support@helpdesk.example");
		}
	}

	/// <summary>
	/// Unlike the encrypt side, this method does not check the keys. If all three parts are empty,
	/// Sha256Hex returns an empty string and the Auto call fails on the empty password. If some
	/// parts are missing or different, the hash differs and decryption fails authentication.
	/// </summary>
	public static CryptoResult DecryptDecompressSharedData(CongregationDataViewModel _nwsDataObject, string congregationID, string dataString)
	{
		try
		{
			if (string.IsNullOrWhiteSpace(dataString))
			{
				return CryptoResult.Failure("Cannot decrypt empty or null string");
			}

			var key = Sha256Hex(congregationID + _nwsDataObject.Config.WebAppKey + _nwsDataObject.Settings.TransferKey);
			// Auto also accepts payloads without the AG1 prefix. Those take the older chain, which
			// ignores the purpose label.
			var decrypted = DecryptArgon2idAES256_Auto(dataString, key, AadNwsSharedData);
			if (decrypted.IsSuccess() == false)
			{
				return CryptoResult.Failure(_nwsDataObject.ProgramUI.DataCouldNotBeDecrypted + " Auth failed or corrupted data: " + decrypted.GetError());
			}

			// Decompress runs only after a successful decrypt. If the decrypted text is not gzip
			// data it throws, and the catches below turn that into a failure.
			var dataStringResult = GzipStringCodec.Decompress(decrypted.Value);
			return CryptoResult.Success(dataStringResult);
		}
		catch (CryptographicException ex)
		{
			var msg = _nwsDataObject.ProgramUI.DataCouldNotBeDecrypted + " Type: " + ex.GetType() + " Error: " + ex + " - CONTACT SUPPORT - support@helpdesk.example";
			return CryptoResult.Failure(msg);
		}
		catch (FormatException ex)
		{
			var msg = _nwsDataObject.ProgramUI.DataCouldNotBeDecrypted + " Type: " + ex.GetType() + " Error: " + ex + " - CONTACT SUPPORT - support@helpdesk.example";
			return CryptoResult.Failure(msg);
		}
		catch (Exception ex)
		{
			var msg = _nwsDataObject.ProgramUI.DataCouldNotBeDecrypted + " Type: " + ex.GetType() + " Error: " + ex + " - CONTACT SUPPORT - support@helpdesk.example";
			return CryptoResult.Failure(msg);
		}
	}

	/// <summary>
	/// Compresses and encrypts application data (non-NWS data) using Argon2id + AES-GCM.
	/// Data is gzip-compressed first, then encrypted.
	/// </summary>
	/// <param name="serializedString">The JSON-serialized application data</param>
	/// <param name="passwordString">Password for encryption</param>
	/// <returns>Versioned, Base64-encoded encrypted data</returns>
	public static string CompressEncryptAppData(string serializedString, string passwordString)
	{
		// Nothing here rejects a null or empty password: DeriveArgon2idKey turns null into an
		// empty string. DecryptDecompressAppData, on the other hand, returns a failure for an
		// empty password.
		var gzipData = GzipStringCodec.Compress(serializedString);
		return EncryptV2Argon2idGcm(gzipData, passwordString, AadNwpAppData);
	}

	/// <summary>
	/// Decrypts and decompresses application data (non-NWS data).
	/// </summary>
	/// <param name="dataString">Base64-encoded encrypted data</param>
	/// <param name="passwordString">Password for decryption</param>
	/// <returns>Decrypted and decompressed JSON string</returns>
	public static CryptoResult DecryptDecompressAppData(CongregationDataViewModel _nwsDataObject, string dataString, string passwordString)
	{
		try
		{
			if (string.IsNullOrWhiteSpace(dataString))
			{
				return CryptoResult.Failure("Cannot decrypt empty or null string");
			}

			if (string.IsNullOrWhiteSpace(passwordString))
			{
				return CryptoResult.Failure("Cannot decrypt with an empty or null password");
			}

			var decrypted = DecryptArgon2idAES256_Auto(dataString, passwordString, AadNwpAppData);
			if (decrypted.IsSuccess() == false)
			{
				return CryptoResult.Failure(_nwsDataObject.ProgramUI.DataCouldNotBeDecrypted + " Auth failed or corrupted data: " + decrypted.GetError());
			}

			var dataStringResult = GzipStringCodec.Decompress(decrypted.Value);
			return CryptoResult.Success(dataStringResult);
		}
		catch (System.Security.Cryptography.CryptographicException ex)
		{
			var msg = _nwsDataObject.ProgramUI.DataCouldNotBeDecrypted + " Type: " + ex.GetType() + " Error: " + ex + " - CONTACT SUPPORT - support@helpdesk.example";
			return CryptoResult.Failure(msg);
		}
		catch (FormatException ex)
		{
			var msg = _nwsDataObject.ProgramUI.DataCouldNotBeDecrypted + " Type: " + ex.GetType() + " Error: " + ex + " - CONTACT SUPPORT - support@helpdesk.example";
			return CryptoResult.Failure(msg);
		}
		catch (Exception ex)
		{
			var msg = _nwsDataObject.ProgramUI.DataCouldNotBeDecrypted + " Type: " + ex.GetType() + " Error: " + ex + " - CONTACT SUPPORT - support@helpdesk.example";
			return CryptoResult.Failure(msg);
		}
	}

	/// <summary>
	/// Routing is decided by prefix alone. For example, "AG1…" goes to DecryptV2Argon2idGcm with
	/// the purpose. Any other string goes to DecryptArgon2idAES256, whose chain returns either
	/// plaintext or the "RESULT_WAS_EMPTY" sentinel, and that sentinel is the only older-format
	/// result treated as failure here.
	/// </summary>
	public static CryptoResult DecryptArgon2idAES256_Auto(string data, string password, string purpose)
	{
		if (string.IsNullOrWhiteSpace(data))
		{
			return CryptoResult.Failure("Cannot decrypt empty or null string");
		}

		if (string.IsNullOrWhiteSpace(password))
		{
			return CryptoResult.Failure("Cannot decrypt with an empty or null password");
		}

		if (data.StartsWith("AG1", StringComparison.Ordinal))
		{
			return DecryptV2Argon2idGcm(data, password, purpose);
		}

		// The first older reader that finishes without an exception ends the chain, whatever text
		// it produced. DecryptAES returns an empty string for inputs under 24 characters, and that
		// empty string arrives here as a success.
		var result = DecryptArgon2idAES256(data, password);
		if (result != "RESULT_WAS_EMPTY")
		{
			return CryptoResult.Success(result);
		}

		return CryptoResult.Failure("Legacy decrypt failed or returned empty.");
	}

	/// <summary>
	/// Output is "AG1" + Base64(salt16 | nonce12 | tag16 | ciphertext). The tag sits before the
	/// ciphertext, unlike BouncyCastle's ciphertext||tag order, and the reader swaps it back.
	/// Example: 10 plaintext bytes produce 26 GCM output bytes, then 10 ciphertext bytes, a 54-byte
	/// pack, 72 Base64 characters, and 75 characters with the prefix.
	/// </summary>
	public static string EncryptV2Argon2idGcm(string plainText, string password, string purpose)
	{
		byte[]? salt = null;
		byte[]? nonce = null;
		byte[]? aad = null;
		byte[]? key = null;
		byte[]? plaintextBytes = null;
		byte[]? cipherPlusTag = null;
		byte[]? tag = null;

		try
		{
			salt = GenerateRandomBytes(AyArgon2SaltBytes);
			nonce = GenerateRandomBytes(AyGcmNonceBytes);
			// A fresh salt and nonce are drawn on every call, so encrypting the same text twice
			// gives different output, and each call runs Argon2id once.
			key = DeriveArgon2idKey(password, salt);
			aad = AadBytes(AadLabel("AG1", purpose));

			// A null plaintext is encrypted as empty. That packs to exactly 44 bytes, which
			// DecryptV2Argon2idGcm rejects because it needs at least one ciphertext byte.
			plaintextBytes = Encoding.UTF8.GetBytes(plainText ?? string.Empty);
			var cipher = new GcmBlockCipher(new AesEngine());
			// The tag length is given in bits: 16 × 8 = 128.
			var parameters = new AeadParameters(new KeyParameter(key), AyGcmTagBytes * 8, nonce, aad);
			cipher.Init(true, parameters);

			// When encrypting, GetOutputSize is the plaintext length plus the 16-byte tag.
			byte[] output = new byte[cipher.GetOutputSize(plaintextBytes.Length)];
			int len = cipher.ProcessBytes(plaintextBytes, 0, plaintextBytes.Length, output, 0);
			len += cipher.DoFinal(output, len);
			// cipherPlusTag receives only the ciphertext bytes; the trailing 16 bytes of output go
			// into tag.
			int cipherTextLength = len - AyGcmTagBytes;
			cipherPlusTag = new byte[cipherTextLength];
			tag = new byte[AyGcmTagBytes];
			Buffer.BlockCopy(output, 0, cipherPlusTag, 0, cipherTextLength);
			Buffer.BlockCopy(output, cipherTextLength, tag, 0, AyGcmTagBytes);

			var packed = new byte[AyArgon2SaltBytes + AyGcmNonceBytes + AyGcmTagBytes + cipherPlusTag.Length];
			Buffer.BlockCopy(salt, 0, packed, 0, AyArgon2SaltBytes);
			Buffer.BlockCopy(nonce, 0, packed, AyArgon2SaltBytes, AyGcmNonceBytes);
			Buffer.BlockCopy(tag, 0, packed, AyArgon2SaltBytes + AyGcmNonceBytes, AyGcmTagBytes);
			Buffer.BlockCopy(cipherPlusTag, 0, packed, AyArgon2SaltBytes + AyGcmNonceBytes + AyGcmTagBytes, cipherPlusTag.Length);
			return "AG1" + Convert.ToBase64String(packed);
		}
		finally
		{
			// Salt and nonce are not zeroed because they are written into the output in clear.
			ZeroFill(key);
			ZeroFill(plaintextBytes);
			ZeroFill(cipherPlusTag);
			ZeroFill(tag);
			ZeroFill(aad);
		}
	}

	/// <summary>
	/// Checks the inputs and the prefix, decodes, checks the length, re-derives the key from the
	/// embedded salt, and lets GCM verify the tag. Any exception, including a tag mismatch caused
	/// by a wrong password, a wrong purpose or altered bytes, becomes a failure carrying the
	/// exception's type name and message.
	/// </summary>
	private static CryptoResult DecryptV2Argon2idGcm(string data, string password, string purpose)
	{
		byte[]? packed = null;
		byte[]? salt = null;
		byte[]? nonce = null;
		byte[]? tag = null;
		byte[]? cipherPlusTag = null;
		byte[]? aad = null;
		byte[]? key = null;
		byte[]? output = null;

		try
		{
			if (string.IsNullOrWhiteSpace(data))
			{
				return CryptoResult.Failure("Cannot decrypt empty or null string");
			}

			if (string.IsNullOrWhiteSpace(password))
			{
				return CryptoResult.Failure("Cannot decrypt with an empty or null password");
			}

			if (!data.StartsWith("AG1", StringComparison.Ordinal))
			{
				return CryptoResult.Failure("Invalid encrypted payload version");
			}

			try
			{
				// Substring(3) strips the "AG1" prefix. The bare catch turns any Base64 decode
				// error into a failure.
				packed = Convert.FromBase64String(data.Substring(3));
			}
			catch
			{
				return CryptoResult.Failure("Invalid Base64 encrypted payload");
			}

			// The minimum is 45 bytes: the 44-byte header plus at least one ciphertext byte.
			if (packed.Length < AyArgon2SaltBytes + AyGcmNonceBytes + AyGcmTagBytes + 1)
			{
				return CryptoResult.Failure("Encrypted payload is too short");
			}

			salt = packed.Take(AyArgon2SaltBytes).ToArray();
			nonce = packed.Skip(AyArgon2SaltBytes).Take(AyGcmNonceBytes).ToArray();
			tag = packed.Skip(AyArgon2SaltBytes + AyGcmNonceBytes).Take(AyGcmTagBytes).ToArray();
			cipherPlusTag = packed.Skip(AyArgon2SaltBytes + AyGcmNonceBytes + AyGcmTagBytes).ToArray();
			key = DeriveArgon2idKey(password, salt);
			aad = AadBytes(AadLabel("AG1", purpose));

			// Rebuilds the ciphertext||tag order that the BouncyCastle GCM decryptor expects.
			var cipherInput = new byte[cipherPlusTag.Length + tag.Length];
			Buffer.BlockCopy(cipherPlusTag, 0, cipherInput, 0, cipherPlusTag.Length);
			Buffer.BlockCopy(tag, 0, cipherInput, cipherPlusTag.Length, tag.Length);

			var cipher = new GcmBlockCipher(new AesEngine());
			var parameters = new AeadParameters(new KeyParameter(key), AyGcmTagBytes * 8, nonce, aad);
			cipher.Init(false, parameters);
			// When decrypting, GetOutputSize is the input length minus the tag. DoFinal checks the
			// tag and throws on a mismatch, which the catch below reports.
			output = new byte[cipher.GetOutputSize(cipherInput.Length)];
			int len = cipher.ProcessBytes(cipherInput, 0, cipherInput.Length, output, 0);
			len += cipher.DoFinal(output, len);
			return CryptoResult.Success(Encoding.UTF8.GetString(output, 0, len));
		}
		catch (Exception ex)
		{
			return CryptoResult.Failure("Authenticated decrypt failed: " + ex.GetType().Name + " - " + ex.Message);
		}
		finally
		{
			ZeroFill(key);
			ZeroFill(output);
			ZeroFill(aad);
		}
	}

	private static byte[] AadBytes(string? value)
	{
		return Encoding.UTF8.GetBytes(value ?? string.Empty);
	}

	/// <summary>
	/// There is no separator between version and purpose. For example, "AG1" with "nWPAppData"
	/// gives "NWS:AG1nWPAppData".
	/// </summary>
	private static string AadLabel(string? version, string? purpose)
	{
		return "NWS:" + (version ?? string.Empty) + (purpose ?? string.Empty);
	}

	/// <summary>
	/// Derives the 32-byte AES-256 key from the UTF-8 password and the given salt with the AG1
	/// Argon2id settings. The password bytes are zeroed whether or not derivation succeeds.
	/// </summary>
	private static byte[] DeriveArgon2idKey(string password, byte[] salt)
	{
		var passwordBytes = Encoding.UTF8.GetBytes(password ?? string.Empty);
		try
		{
			var kdf = new Konscious.Security.Cryptography.Argon2id(passwordBytes)
			{
				Salt = salt,
				DegreeOfParallelism = AyArgon2Lanes,
				Iterations = AyArgon2Iterations,
				MemorySize = AyArgon2MemoryKiB
			};
			return kdf.GetBytes(AyArgon2OutputBytes);
		}
		finally
		{
			ZeroFill(passwordBytes);
		}
	}

	/// <summary>
	/// Fills the array from the platform's cryptographic random generator. A count of 0 returns an
	/// empty array.
	/// </summary>
	internal static byte[] GenerateRandomBytes(int count)
	{
		var bytes = new byte[count];
		using (var rng = RandomNumberGenerator.Create())
		{
			rng.GetBytes(bytes);
		}
		return bytes;
	}

	/// <summary>
	/// The attributes keep the runtime from inlining or optimizing away this loop. The buffers are
	/// not read again afterwards, so without them the writes could be dropped. Null is accepted, so
	/// finally blocks can pass buffers that were never assigned.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
	internal static void ZeroFill(byte[]? data)
	{
		if (data == null)
		{
			return;
		}

		for (int i = 0; i < data.Length; i++)
		{
			data[i] = 0;
		}
	}

	/// <summary>
	/// Writes the format without a prefix: Base64(salt16 | iv16 | AES-256-CBC ciphertext). Auto
	/// therefore sends it to DecryptArgon2idAES256. Example: 5 plaintext bytes pad to 16, which
	/// gives 48 bytes and 64 Base64 characters.
	/// </summary>
	public static string EncryptArgon2idAES256(string dataString, string passwordString)
	{
		byte[]? passwordBytes = null;
		byte[]? key = null;
		byte[]? plaintextBytes = null;

		try
		{
			// Generate random salt for Argon2id
			var argon2Salt = GenerateRandomBytes(AyLegacyArgon2SaltBytes);

			// Convert password to bytes
			passwordBytes = Encoding.UTF8.GetBytes(passwordString);

			// Derive 32-byte key using Argon2id
			var argon2id = new Konscious.Security.Cryptography.Argon2id(passwordBytes)
			{
				MemorySize = AyLegacyArgon2MemoryKiB,
				DegreeOfParallelism = AyLegacyArgon2Lanes,
				Iterations = AyLegacyArgon2Iterations,
				Salt = argon2Salt
			};
			key = argon2id.GetBytes(AyLegacyArgon2OutputBytes);

			// Generate random 16-byte IV for AES CBC
			var aesIv = GenerateRandomBytes(AyLegacyArgon2IvBytes);

			// Convert input data to bytes
			plaintextBytes = Encoding.UTF8.GetBytes(dataString);

			// Configure AES encryption
			using var aes = Aes.Create();
			// Mode, padding, key and IV must match the settings in DecryptArgon2idAES256, or the
			// final padding check fails there.
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			aes.KeySize = 256;
			aes.Key = key;
			aes.IV = aesIv;

			using var encryptor = aes.CreateEncryptor();
			using var memoryStream = new MemoryStream();
			using var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);

			// Write encrypted data
			cryptoStream.Write(plaintextBytes, 0, plaintextBytes.Length);
			// FlushFinalBlock writes the last padded block. Without it, memoryStream would be
			// missing the final 16 bytes when ToArray reads it.
			cryptoStream.FlushFinalBlock();

			// Get encrypted bytes
			var encryptedBytes = memoryStream.ToArray();

			// Combine salt + IV + encrypted data
			var result = argon2Salt.Concat(aesIv).Concat(encryptedBytes).ToArray();

			// Return as Base64
			return Convert.ToBase64String(result);
		}
		finally
		{
			// Zero key material and intermediate buffers
			ZeroFill(passwordBytes);
			ZeroFill(key);
			ZeroFill(plaintextBytes);
		}
	}

	/// <summary>
	/// First reader in the older chain. Empty inputs return the sentinel directly and do not try
	/// the fallbacks. Any exception, such as bad Base64, a short IV or a padding mismatch from a
	/// wrong key, passes the same inputs to DecryptArgon2idAES256OldOld.
	/// </summary>
	private static string DecryptArgon2idAES256(string dataString, string passwordString)
	{
		try
		{
			if (string.IsNullOrWhiteSpace(dataString) || string.IsNullOrWhiteSpace(passwordString))
			{
				return "RESULT_WAS_EMPTY";
			}

			// Decode the base64 string
			var encryptedData = Convert.FromBase64String(dataString);

			// Extract salt (16 bytes), IV (16 bytes), and encrypted content
			var argon2Salt = encryptedData.Take(AyLegacyArgon2SaltBytes).ToArray();
			// Input shorter than 32 decoded bytes yields an IV under 16 bytes. Setting aes.IV then
			// throws, which moves on to the next reader.
			var aesIv = encryptedData.Skip(AyLegacyArgon2SaltBytes).Take(AyLegacyArgon2IvBytes).ToArray();
			var encryptedBytes = encryptedData.Skip(AyLegacyArgon2SaltBytes + AyLegacyArgon2IvBytes).ToArray();

			// Convert password to bytes and derive key using Argon2id
			var passwordBytes = Encoding.UTF8.GetBytes(passwordString);

			// Derive key
			var argon2id = new Konscious.Security.Cryptography.Argon2id(passwordBytes)
			{
				MemorySize = AyLegacyArgon2MemoryKiB,
				DegreeOfParallelism = AyLegacyArgon2Lanes,
				Iterations = AyLegacyArgon2Iterations,
				Salt = argon2Salt
			};
			var key = argon2id.GetBytes(AyLegacyArgon2OutputBytes);

			// Configure AES decryption
			using var aes = Aes.Create();
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			aes.KeySize = 256;
			aes.Key = key;
			aes.IV = aesIv;

			using var decryptor = aes.CreateDecryptor();
			using var memoryStream = new MemoryStream(encryptedBytes);
			using var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);

			// Read decrypted data
			var decryptedBytes = new byte[encryptedBytes.Length];
			// Decrypted bytes never exceed the ciphertext length, so a buffer of that size is
			// enough. With throwOnEndOfStream false, the read stops at the end of the stream, and
			// padding removal leaves the count short of the buffer length.
			var decryptedByteCount = cryptoStream.ReadAtLeast(decryptedBytes, decryptedBytes.Length, false);

			memoryStream.Close();
			cryptoStream.Close();

			// Convert to string
			return Encoding.UTF8.GetString(decryptedBytes, 0, decryptedByteCount);
		}
		catch
		{
			return DecryptArgon2idAES256OldOld(dataString, passwordString);
		}
	}

	/// <summary>
	/// Same salt | IV | ciphertext layout, but the key is PBKDF2-SHA256 with 100 iterations, using
	/// the first 16 bytes as salt. Mode and padding are the Aes defaults, CBC and PKCS7. Any
	/// exception passes on to DecryptArgon2idAES256OldOldOld.
	/// </summary>
	private static string DecryptArgon2idAES256OldOld(string dataString, string passwordString)
	{
		try
		{
			if (string.IsNullOrWhiteSpace(dataString) || string.IsNullOrWhiteSpace(passwordString))
			{
				return "RESULT_WAS_EMPTY";
			}

			// Decode the base64 string
			var encryptedData = Convert.FromBase64String(dataString);

			// Extract salt (16 bytes), IV (16 bytes), and encrypted content
			var argon2Salt = encryptedData.Take(AyLegacyArgon2SaltBytes).ToArray();
			var aesIv = encryptedData.Skip(AyLegacyArgon2SaltBytes).Take(AyLegacyArgon2IvBytes).ToArray();
			var encryptedBytes = encryptedData.Skip(AyLegacyArgon2SaltBytes + AyLegacyArgon2IvBytes).ToArray();

			// Derive key using PBKDF2
			using var pbkdf2 = new Rfc2898DeriveBytes(passwordString, argon2Salt, AyMicrosoftRfcPbkdf2Iterations, HashAlgorithmName.SHA256);
			var key = pbkdf2.GetBytes(AyMicrosoftPbkdf2KeyBits / 8);

			// Configure AES decryption
			using var aes = Aes.Create();
			aes.Key = key;
			aes.IV = aesIv;

			using var decryptor = aes.CreateDecryptor();
			using var memoryStream = new MemoryStream(encryptedBytes);
			using var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);

			// Read decrypted data
			var decryptedBytes = new byte[encryptedBytes.Length];
			var decryptedByteCount = cryptoStream.ReadAtLeast(decryptedBytes, decryptedBytes.Length, false);

			memoryStream.Close();
			cryptoStream.Close();

			// Convert to string
			return Encoding.UTF8.GetString(decryptedBytes, 0, decryptedByteCount);
		}
		catch
		{
			return DecryptArgon2idAES256OldOldOld(dataString, passwordString);
		}
	}

	/// <summary>
	/// Identical to DecryptArgon2idAES256OldOld except for the 100100-iteration count. Failures
	/// pass on to DecryptAES.
	/// </summary>
	private static string DecryptArgon2idAES256OldOldOld(string dataString, string passwordString)
	{
		try
		{
			if (string.IsNullOrWhiteSpace(dataString) || string.IsNullOrWhiteSpace(passwordString))
			{
				return "RESULT_WAS_EMPTY";
			}

			// Decode the base64 string
			var encryptedData = Convert.FromBase64String(dataString);

			// Extract salt (16 bytes), IV (16 bytes), and encrypted content
			var argon2Salt = encryptedData.Take(AyLegacyArgon2SaltBytes).ToArray();
			var aesIv = encryptedData.Skip(AyLegacyArgon2SaltBytes).Take(AyLegacyArgon2IvBytes).ToArray();
			var encryptedBytes = encryptedData.Skip(AyLegacyArgon2SaltBytes + AyLegacyArgon2IvBytes).ToArray();

			// Derive key using PBKDF2
			using var pbkdf2 = new Rfc2898DeriveBytes(passwordString, argon2Salt, AyMicrosoftPbkdf2Iterations, HashAlgorithmName.SHA256);
			var key = pbkdf2.GetBytes(AyMicrosoftPbkdf2KeyBits / 8);

			// Configure AES decryption
			using var aes = Aes.Create();
			aes.Key = key;
			aes.IV = aesIv;

			using var decryptor = aes.CreateDecryptor();
			using var memoryStream = new MemoryStream(encryptedBytes);
			using var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);

			// Read decrypted data
			var decryptedBytes = new byte[encryptedBytes.Length];
			var decryptedByteCount = cryptoStream.ReadAtLeast(decryptedBytes, decryptedBytes.Length, false);

			memoryStream.Close();
			cryptoStream.Close();

			// Convert to string
			return Encoding.UTF8.GetString(decryptedBytes, 0, decryptedByteCount);
		}
		catch
		{
			return DecryptAES(dataString, passwordString);
		}
	}

	/// <summary>
	/// Reads the layout written by EncryptAppDataLight: Base64(ciphertext) followed by the Base64
	/// of a 16-byte IV, which is always 24 characters. The key is the UTF-8 bytes of the
	/// 32-character lowercase MD5 hex of the passphrase, which makes 32 bytes and so AES-256.
	/// </summary>
	private static string DecryptAES(string cipherText, string passPhrase)
	{
		try
		{
			if (string.IsNullOrWhiteSpace(cipherText) || string.IsNullOrWhiteSpace(passPhrase))
			{
				return string.Empty;
			}

			if (cipherText.Length < 24)
			{
				return string.Empty;
			}

			// Example: a 48-character input splits into 24 characters of ciphertext and the last
			// 24 characters of IV.
			var cipheredBase64Part = cipherText.Substring(0, cipherText.Length - 24);
			var ivBase64Part = cipherText.Substring(cipherText.Length - 24, 24);

			var CipherTextBytes = Convert.FromBase64String(cipheredBase64Part);
			var IVBytes = Convert.FromBase64String(ivBase64Part);

			var result = string.Empty;
			using (var symmetricKey = Aes.Create())
			{
				var md5String = Md5Hex(passPhrase);
				var KeyBytes = Encoding.UTF8.GetBytes(md5String);

				var transform = symmetricKey.CreateDecryptor(KeyBytes, IVBytes);

				using (var memoryStream = new MemoryStream(CipherTextBytes))
				{
					using (var cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Read))
					{
						using (var reader = new StreamReader(cryptoStream))
						{
							result = reader.ReadToEnd();
						}
					}
				}
			}

			return result;

		}
		catch (Exception)
		{
			// Any exception, including a padding failure from a wrong key, passes on to
			// DecryptTDES.
			return DecryptTDES(cipherText, passPhrase);
		}
	}

	/// <summary>
	/// Takes the last 8 decoded bytes as the IV and everything before them as ciphertext, held here
	/// in KeyBytes. The key is the raw UTF-8 passphrase, and TripleDES accepts only 16- or 24-byte
	/// keys, so other lengths throw and fall through to DecryptKey with hashing off.
	/// </summary>
	private static string DecryptTDES(string cipherString, string key)
	{
		try
		{
			var inputArray = Convert.FromBase64String(cipherString);
			var KeyBytes = inputArray.Take(inputArray.Length - 8);
			var IVBytes = inputArray.Skip(inputArray.Length - 8).Take(8);

			var keyArray = Encoding.UTF8.GetBytes(key);
			var tdes = new TripleDESCryptoServiceProvider();

			tdes.Key = keyArray;
			tdes.Mode = CipherMode.CBC;
			tdes.Padding = PaddingMode.PKCS7;
			tdes.IV = IVBytes.ToArray();
			var transform = tdes.CreateDecryptor();
			var resultArray = transform.TransformFinalBlock(KeyBytes.ToArray(), 0, KeyBytes.Count());

			return Encoding.UTF8.GetString(resultArray);
		}
		catch
		{
			return DecryptKey(cipherString, key, false);
		}
	}

	/// <summary>
	/// Last step of the chain. The whole decoded input is ciphertext and the IV comes from a fixed
	/// ASCII string. With useHashing, the key is the 16-byte MD5 digest of the key string; without
	/// it, the key is its raw UTF-8 bytes. Any exception returns the sentinel that
	/// DecryptArgon2idAES256_Auto checks for.
	/// </summary>
	public static string DecryptKey(string cipherString, string key, bool useHashing)
	{
		try
		{
			var keyArray = Convert.FromBase64String(cipherString);
			var IVBytes = Encoding.ASCII.GetBytes("NotActuallyUsedIV");
			byte[] toEncryptArray;

			if (useHashing)
			{
				var hashmd5 = new MD5CryptoServiceProvider();
				toEncryptArray = hashmd5.ComputeHash(Encoding.UTF8.GetBytes(key));
			}
			else
			{
				toEncryptArray = Encoding.UTF8.GetBytes(key);
			}

			var tdes = new TripleDESCryptoServiceProvider
			{
				Key = toEncryptArray,
				Mode = CipherMode.CBC,
				Padding = PaddingMode.PKCS7,
				IV = IVBytes
			};
			var transform = tdes.CreateDecryptor();
			var resultArray = transform.TransformFinalBlock(keyArray, 0, keyArray.Length);

			return Encoding.UTF8.GetString(resultArray);
		}
		catch
		{
			return "RESULT_WAS_EMPTY";
		}
	}

	/// <summary>
	/// AES-256-CBC encrypt app data using an MD5-derived key and random IV.
	/// Output: base64(ciphertext) + base64(iv).
	/// </summary>
	public static string EncryptAppDataLight(string plainText, string passPhrase)
	{
		if (string.IsNullOrWhiteSpace(plainText) || string.IsNullOrWhiteSpace(passPhrase))
		{
			return string.Empty;
		}

		using var symmetricKey = Aes.Create();
		var md5String = Md5Hex(passPhrase);
		var keyBytes = Encoding.UTF8.GetBytes(md5String);

		// Use a random 16-byte IV
		var ivBytes = CreateRandomIv();
		var transform = symmetricKey.CreateEncryptor(keyBytes, ivBytes);

		using var memoryStream = new MemoryStream();
		using var cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
		// Disposing the writer flushes it and closes cryptoStream, which writes the final padded
		// block before memoryStream.ToArray runs. ToArray still works on the closed MemoryStream.
		using (var writer = new StreamWriter(cryptoStream))
		{
			writer.Write(plainText);
		}

		// Return ciphertext + IV concatenated
		return Convert.ToBase64String(memoryStream.ToArray()) + Convert.ToBase64String(ivBytes.ToArray());
	}

	private static byte[] CreateRandomIv()
	{
		// 16 bytes matches the AES block size that CreateEncryptor requires for the IV.
		var iv = new byte[16];
		var rng = new RNGCryptoServiceProvider();
		try { rng.GetBytes(iv); }
		finally { rng.Dispose(); }
		return iv;
	}

	/// <summary>
	/// Encrypts a string using DPAPI for the current Windows user.
	/// </summary>
	/// <param name="string1">value to encrypt</param>
	/// <param name="string2">salt string</param>
	/// <returns>returns Base64 string of the encrypted Unicode bytes</returns>
	internal static string ProtectForCurrentUser(string string1, string string2)
	{
		// Both strings are encoded as UTF-16 (Encoding.Unicode). Unprotect must receive the same
		// string2, and only the same Windows user can reverse the result.
		var entropy = Encoding.Unicode.GetBytes(string2);
		var stringToEncrypt = Encoding.Unicode.GetBytes(string1);
		return Convert.ToBase64String(ProtectedData.Protect(stringToEncrypt, entropy, DataProtectionScope.CurrentUser));
	}

	/// <summary>
	/// The readers of local files: the data files and settings were gzip-compressed before they were
	/// protected (their text then starts with gzip's base64 "H4sI") and come back decompressed; the
	/// registration key and logs come back as they were. A failure gives "UNABLE_TO_DECRYPT", which
	/// the readers check for.
	/// </summary>
	internal static string Unprotect(string string1, string string2)
	{
		// The "H4sI" check runs on the text after unprotecting. Text that merely begins with those
		// four characters would also be sent to Decompress.
		string data = UnprotectForCurrentUser(string1, string2);
		if (data == "RESULT_WAS_EMPTY")
			return "UNABLE_TO_DECRYPT";
		return data.StartsWith("H4sI", StringComparison.Ordinal) ? GzipStringCodec.Decompress(data) : data;
	}

	/// <summary>
	/// Any failure, such as bad Base64, another user's data or different entropy, is logged and
	/// turned into the "RESULT_WAS_EMPTY" sentinel, so callers compare strings instead of catching.
	/// </summary>
	internal static string UnprotectForCurrentUser(string string1, string string2)
	{
		try
		{
			var entropy = Encoding.Unicode.GetBytes(string2);
			var stringToDecrypt = Convert.FromBase64String(string1);
			return Encoding.Unicode.GetString(ProtectedData.Unprotect(stringToDecrypt, entropy, DataProtectionScope.CurrentUser));
		}
		catch (Exception ex)
		{
			DiagnosticLogger.WriteErrorLog("Could not unprotect string: " + ex, null, nameof(UnprotectForCurrentUser), false);
			return "RESULT_WAS_EMPTY";
		}
	}

	internal static string GetMD5Hash(string input) => Md5Hex(input);

	internal static string GetStringSha256Hash(string input) => Sha256Hex(input);

	/// <summary>
	/// Returns an Hash value of the given string using the MD5 algorithm.
	/// </summary>
	/// <param name="passwordString"></param>
	/// <returns></returns>
	internal static string Md5Hex(string passwordString)
	{

		//Instantiate MD5CryptoServiceProvider, wich computes the MD5 hash value of the string
		MD5 md5 = new MD5CryptoServiceProvider();
		try
		{
			var inputBytes = Encoding.UTF8.GetBytes(passwordString);
			var hash = md5.ComputeHash(inputBytes);

			//Return this hash as a normal lowercase string
			return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
		}
		finally
		{
			if (md5 != null)
			{
				md5.Dispose();
			}
		}

	}

	/// <summary>
	/// Returns a SHA256 hash value of the given string using the SHA256 algorithm.
	/// </summary>
	/// <param name="input">String to hash.</param>
	/// <returns>String of SHA256 hash.</returns>
	internal static string Sha256Hex(string input)
	{
		if (string.IsNullOrEmpty(input))
		{
			return string.Empty;
		}

		using (var sha256Hash = new SHA256CryptoServiceProvider())
		{
			var inputBytes = Encoding.UTF8.GetBytes(input);
			var inputHash = sha256Hash.ComputeHash(inputBytes);

			return BitConverter.ToString(inputHash).Replace("-", string.Empty);
		}
	}

	/// <summary>
	/// Returns an SHA384 hash value of the given string using the SHA384 algorithm.
	/// </summary>
	/// <param name="input"></param>
	/// <returns></returns>
	internal static string Sha384Hex(string input)
	{
		if (string.IsNullOrEmpty(input))
		{
			return string.Empty;
		}

		using (var sha384Hash = new SHA384CryptoServiceProvider())
		{
			var inputBytes = Encoding.UTF8.GetBytes(input);
			var inputHash = sha384Hash.ComputeHash(inputBytes);

			return BitConverter.ToString(inputHash).Replace("-", string.Empty);
		}
	}

	/// <summary>
	/// Returns an SHA512 hash value of the given string using the SHA512 algorithm.
	/// </summary>
	/// <param name="input"></param>
	/// <returns></returns>
	internal static string Sha512Hex(string input)
	{
		if (string.IsNullOrEmpty(input))
		{
			return string.Empty;
		}

		using (var sha512Hash = new SHA512CryptoServiceProvider())
		{
			var inputBytes = Encoding.UTF8.GetBytes(input);
			var inputHash = sha512Hash.ComputeHash(inputBytes);

			return BitConverter.ToString(inputHash).Replace("-", string.Empty);
		}
	}

	/// <summary>
	/// Hashes a canonical form of the name. For example, " Renée " trims, decomposes to e plus a
	/// combining accent, drops the accent and lowercases to "renee", the same hash as "renee".
	/// "Jo-Ann" becomes "joann". Letters with no decomposition, such as ø or ł, stay, so "søren"
	/// and "soren" hash differently. Whitespace-only input returns an empty string.
	/// </summary>
	internal static string NormalizedSha256Hex(string firstName)
	{
		if (string.IsNullOrWhiteSpace(firstName))
		{
			return string.Empty;
		}

		// Trim and normalize to decompose accented characters, then keep only letters and digits
		// (strips spaces, hyphens, apostrophes, diacritics)
		var trimmed = firstName.Trim().Normalize(NormalizationForm.FormD);
		var sb = new StringBuilder(trimmed.Length);
		foreach (char c in trimmed)
		{
			// The check runs per char, so the two halves of a surrogate pair are both dropped,
			// since neither counts as a letter or digit.
			if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark && char.IsLetterOrDigit(c))
			{
				sb.Append(char.ToLowerInvariant(c));
			}
		}

		using var sha256 = SHA256.Create();
		var bytes = sha256.ComputeHash(Encoding.UTF8.GetBytes(sb.ToString()));
		return BitConverter.ToString(bytes).Replace("-", string.Empty);
	}

	/// <summary>
	/// Needs at least 12 characters, an uppercase letter, a lowercase letter, and a Unicode symbol
	/// or number. Punctuation such as "!" or "@" is not a symbol, so "Abcdefghijk!" fails while
	/// "Abcdefghijk1" and "Abcdefghijk$" pass.
	/// </summary>
	internal static bool IsStrongPassword(string input)
	{
		return !string.IsNullOrWhiteSpace(input)
			&& input.Length >= 12
			&& input.Any(char.IsUpper)
			&& input.Any(char.IsLower)
			&& (input.Any(char.IsSymbol) || input.Any(char.IsNumber));
	}

	/// <summary>
	/// Prints each sample's normalized hash on its own line, without the name, so variants that
	/// collapse to the same form show up as equal lines.
	/// </summary>
	public static void TestFirstNameHashes()
	{
		var testNames = new List<string>
		{
			"robin", "robin's", "robin-s", "robin's-", "robin_s", "robin s",
			"jo ann", "jo_ann", "jo-ann", "jo'ann", "joann", "jo  ann",
			"kai rowan", "kai_rowan", "kai-rowan", "kai rowan", "kai'rowan",
			"renée", "renee", "zoë", "zoe", "josé", "jose", "andré-luc", "andre luc", "françois", "francois",
			"tomas elias paul de la cruz", "tomas elias paul de la cruz ortega-vikander",
			"tomas elias paul de la cruz ortega vikander",
			"tomas elias paul de la cruz ortega_vikander",
			"tomas elias paul de la cruz ortega'vikander",
			"ROBIN", "Robin", " robin ", "robin\t", "Jo Ann", "JO-ANN", "Kai Rowan", "KAI_ROWAN",
			"robin2", "robin 2", "robin.2", "robin@home", "robin!", "r0bin", "jo&ann", "jo+ann", "kai/rowan", "kai.rowan",
			"søren", "soren", "łukasz", "lukasz", "ñaki", "naki", "émile", "emile", "björn", "bjorn", "mária"
		};

		foreach (var name in testNames)
		{
			var hash = NormalizedSha256Hex(name);
			Console.WriteLine(hash);
		}
	}

	/// <summary>
	/// Encrypts a JSON payload and joins iv, ciphertext and tag into a dot-separated token.
	/// </summary>
	internal static string ToCompactToken(byte[] aesKey, JObject payload, string purpose, int maxLength)
	{
		if (payload == null)
		{
			throw new ArgumentNullException(nameof(payload));
		}

		var encrypted = EncryptJsonPayload(aesKey, payload, purpose, true);
		var token = encrypted.Value<string>(LBL_FOR_IV) + "." + encrypted.Value<string>(LBL_FOR_CIPHER_TEXT) + "." + encrypted.Value<string>(LBL_FOR_TAG);
		if (token.Length > maxLength)
		{
			throw new ArgumentException("Token exceeds the maximum length.");
		}

		return token;
	}

	/// <summary>
	/// Splits a dot-separated token into iv, ciphertext and tag and decrypts it.
	/// </summary>
	internal static JObject ParseCompactToken(byte[] aesKey, string token, string purpose)
	{
		// Base64url never contains '.', so a well-formed token always splits into exactly three
		// parts. Decompression is always enabled on this path.
		var parts = token.Split('.');
		if (parts.Length != 3)
		{
			throw new CryptographicException("Invalid token format.");
		}

		return DecryptJsonPayload(aesKey, new JObject
		{
			[LBL_FOR_IV] = parts[0],
			[LBL_FOR_CIPHER_TEXT] = parts[1],
			[LBL_FOR_TAG] = parts[2]
		}, purpose, true);
	}

	/// <summary>
	/// Encrypts a JSON payload using AES-GCM, optionally gzip-compressing it when that is smaller.
	/// </summary>
	/// <param name="aesKey">32-byte AES key</param>
	/// <param name="payload">JSON to encrypt</param>
	/// <param name="purpose">AAD purpose string</param>
	/// <param name="compress">Whether to try compression</param>
	/// <returns>JObject with iv, ciphertext, tag</returns>
	internal static JObject EncryptJsonPayload(byte[] aesKey, JObject payload, string purpose, bool compress)
	{
		if (aesKey == null || aesKey.Length != 32)
		{
			throw new CryptographicException("Invalid AES key material.");
		}

		var iv = GenerateRandomBytes(12);
		var json = payload.ToString(Formatting.None);
		var plain = Encoding.UTF8.GetBytes(json);
		try
		{
			if (compress)
			{
				var compressed = Convert.FromBase64String(GzipStringCodec.Compress(json));
				// Compressed bytes are used only when strictly smaller. Small JSON such as
				// {"a":1}, 7 bytes, stays plain because gzip framing alone takes 18 bytes.
				if (compressed.Length < plain.Length)
				{
					// The original UTF-8 buffer is zeroed before it is replaced; the finally block
					// then zeroes whichever buffer plain holds.
					ZeroFill(plain);
					plain = compressed;
				}
				else
				{
					ZeroFill(compressed);
				}
			}

			var gcm = new GcmBlockCipher(new AesEngine());
			gcm.Init(true, new AeadParameters(new KeyParameter(aesKey), 128, iv, Encoding.UTF8.GetBytes(purpose)));

			var outBuf = new byte[gcm.GetOutputSize(plain.Length)];
			var outLen = gcm.ProcessBytes(plain, 0, plain.Length, outBuf, 0);
			// outBuf holds ciphertext followed by the 16-byte tag, which the split below relies
			// on.
			outLen += gcm.DoFinal(outBuf, outLen);

			// BouncyCastle returns ciphertext||tag
			return new JObject
			{
				[LBL_FOR_IV] = EncodeBase64Url(iv),
				[LBL_FOR_CIPHER_TEXT] = EncodeBase64Url(outBuf.Take(outLen - 16).ToArray()),
				[LBL_FOR_TAG] = EncodeBase64Url(outBuf.Skip(outLen - 16).Take(16).ToArray())
			};
		}
		finally
		{
			ZeroFill(plain);
		}
	}

	/// <summary>
	/// Parses an encrypted payload JSON and decrypts it using AES-GCM.
	/// </summary>
	/// <param name="aesKey">32-byte AES key</param>
	/// <param name="encrypted">JObject with iv, ciphertext, tag</param>
	/// <param name="purpose">AAD purpose string</param>
	/// <param name="decompress">Whether gzip output is decompressed</param>
	/// <returns>Decrypted JObject</returns>
	internal static JObject DecryptJsonPayload(byte[] aesKey, JObject encrypted, string purpose, bool decompress)
	{
		if (aesKey == null || aesKey.Length != 32)
		{
			throw new CryptographicException("Invalid AES key material.");
		}

		var iv = DecodeBase64Url(encrypted.Value<string>(LBL_FOR_IV), 12);
		var ciphertext = DecodeBase64Url(encrypted.Value<string>(LBL_FOR_CIPHER_TEXT), -1);
		var tag = DecodeBase64Url(encrypted.Value<string>(LBL_FOR_TAG), 16);

		// append tag to ciphertext as BouncyCastle expects ciphertext||tag inside AEAD
		var combined = ciphertext.Concat(tag).ToArray();

		var gcm = new GcmBlockCipher(new AesEngine());
		gcm.Init(false, new AeadParameters(new KeyParameter(aesKey), 128, iv, Encoding.UTF8.GetBytes(purpose)));

		var outBuf = new byte[gcm.GetOutputSize(combined.Length)];
		try
		{
			var outLen = gcm.ProcessBytes(combined, 0, combined.Length, outBuf, 0);
			outLen += gcm.DoFinal(outBuf, outLen);

			string json;
			// Gzip data starts with 0x1F 0x8B, while JSON from the encrypt side starts with '{',
			// so the check tells the two apart. The bytes are turned back into Base64 because
			// GzipStringCodec works on Base64 strings.
			if (decompress && outLen >= 2 && outBuf[0] == 0x1F && outBuf[1] == 0x8B)
			{
				json = GzipStringCodec.Decompress(Convert.ToBase64String(outBuf, 0, outLen));
			}
			else
			{
				// throwOnInvalidBytes is true, so malformed UTF-8 throws instead of being replaced
				// with substitute characters.
				var utf8 = new UTF8Encoding(false, true);
				json = utf8.GetString(outBuf, 0, outLen);
			}

			// JObject.Parse throws if the text is not a JSON object.
			return JObject.Parse(json);
		}
		finally
		{
			// outBuf is zeroed even when authentication or parsing throws.
			ZeroFill(outBuf);
		}
	}

	/// <summary>
	/// Allows only the Base64url alphabet with no '=' padding. Empty strings match, but
	/// DecodeBase64Url rejects them first.
	/// </summary>
	private static readonly Regex Base64Regex = new(@"^[A-Za-z0-9_-]*$", RegexOptions.Compiled);
	private const string LBL_FOR_IV = "iv";
	private const string LBL_FOR_TAG = "tag";
	private const string LBL_FOR_CIPHER_TEXT = "ciphertext";

	/// <summary>
	/// Decodes an unpadded Base64url string with strict validation.
	/// </summary>
	/// <param name="b64">Base64url encoded string</param>
	/// <param name="expectedLen">If >= 0, enforce decoded byte length equals this value</param>
	/// <returns>Decoded bytes</returns>
	internal static byte[] DecodeBase64Url(string b64, int expectedLen)
	{
		if (string.IsNullOrEmpty(b64) || !Base64Regex.IsMatch(b64))
			throw new FormatException("Invalid base64 string.");

		string fixedB64 = b64.Replace('-', '+').Replace('_', '/');
		switch (fixedB64.Length % 4)
		{
			case 2: fixedB64 += "=="; break;
			case 3: fixedB64 += "="; break;
		}

		var decoded = Convert.FromBase64String(fixedB64);
		if ((expectedLen >= 0 && decoded.Length != expectedLen) || EncodeBase64Url(decoded) != b64)
			throw new FormatException("Invalid base64 string.");

		return decoded;
	}

	internal static string EncodeBase64Url(byte[] data)
	{
		// Standard Base64 with trailing '=' removed, '+' mapped to '-' and '/' mapped to '_'.
		// DecodeBase64Url reverses this exactly.
		return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
	}

	/// <summary>
	/// Encrypts data using RSA-OAEP-SHA256 and returns Base64Url result.
	/// </summary>
	/// <param name="data">Bytes to encrypt (should be AES key)</param>
	/// <param name="spkiBase64">Base64 SPKI RSA public key</param>
	internal static string RsaOaepSha256Encrypt(byte[] data, string spkiBase64)
	{
		var eng = new OaepEncoding(new RsaEngine(), new Sha256Digest());
		eng.Init(true, PublicKeyFactory.CreateKey(Convert.FromBase64String(spkiBase64)));
		var enc = eng.ProcessBlock(data, 0, data.Length);
		return EncodeBase64Url(enc);
	}

	/// <summary>
	/// Computes X25519 shared secret and derives AES key via HKDF-SHA256.
	/// </summary>
	internal static byte[] DeriveX25519HkdfKey(byte[] privateKey32, byte[] peerPublicKey32, string saltUtf8, string phase, string roomCode)
	{
		var shared = new byte[32];
		try
		{
			var sk = new Org.BouncyCastle.Crypto.Parameters.X25519PrivateKeyParameters(privateKey32, 0);
			var pk = new Org.BouncyCastle.Crypto.Parameters.X25519PublicKeyParameters(peerPublicKey32, 0);
			sk.GenerateSecret(pk, shared, 0);

			var hkdf = new HkdfBytesGenerator(new Sha256Digest());
			hkdf.Init(new HkdfParameters(
				shared,
				Encoding.UTF8.GetBytes(saltUtf8),
				Encoding.UTF8.GetBytes("NWS:UWP:" + phase + ":" + roomCode)));
			var aesKey = new byte[32];
			hkdf.GenerateBytes(aesKey, 0, aesKey.Length);
			return aesKey;
		}
		finally
		{
			ZeroFill(shared);
		}
	}

	/// <summary>
	/// Success turns a null value into an empty string, and Failure turns a null error into the
	/// "RESULT_WAS_EMPTY" sentinel. default(CryptoResult) reads as a failure with null Value and
	/// Error. Ok and Error return the same fields as IsSuccess and GetError.
	/// </summary>
	public readonly struct CryptoResult
	{
		private readonly bool _isSuccess;
		private readonly string _value;
		private readonly string _error;

		private CryptoResult(bool isSuccess, string value, string error)
		{
			_isSuccess = isSuccess;
			_value = value;
			_error = error;
		}

		public bool IsSuccess()
		{
			return _isSuccess;
		}

		public string Value
		{
			get { return _value; }
		}

		public string GetError()
		{
			return _error;
		}

		// The data readers and writers read the result under these names.
		public bool Ok => _isSuccess;
		public string Error => _error;

		public static CryptoResult Success(string value)
		{
			return new CryptoResult(true, value ?? string.Empty, string.Empty);
		}

		public static CryptoResult Failure(string error)
		{
			return new CryptoResult(false, string.Empty, error ?? "RESULT_WAS_EMPTY");
		}
	}
}
