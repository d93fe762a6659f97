/*
 * Congregation sharing talks to cloud functions through CallCloudFunctionAsync. It needs a
 * signed-in auth link, which it refreshes when expired, and it uses the first sharing region that
 * matches MatchesSharingRegion6. Parameters are turned into JSON, get identifying fields for all
 * but one function name, are encrypted and posted with a bearer token. A field of the reply
 * decides whether the call throws, and any encrypted payload is decrypted into an array.
 * SendCongregation makes one such call and turns any exception into false.
 */
using Firebase.Auth;
using Flurl.Http;
using Grpc.Core;
using MicroMvvm;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace NWS_Desktop.DataConnection
{
    public partial class SharingConnector1 : ObservableObject
    {
        /// <summary>
        /// Calls a sharing cloud function and returns its result
        /// </summary>
        /// <param name="functionName">Function name</param>
        /// <param name="parameters">Function parameters</param>
        /// <returns>The function result JObject</returns>
        private async Task<JObject> CallCloudFunctionAsync(string functionName, object parameters)
        {
            // Without an auth link there is no bearer token, so the call fails as Unauthenticated
            // before any network work.
            if (firebaseAuthLink == null)
                throw new RpcException(
                    new Status(StatusCode.Unauthenticated, StringResolver.GetString(-280770698)));
            // The refreshed link replaces the stored one, so later calls reuse its token.
            if (firebaseAuthLink.IsExpired())
                firebaseAuthLink = await firebaseAuthLink.GetFreshAuthAsync();

            // First throws InvalidOperationException when no region matches, rather than yielding
            // a null URL.
            var region = appContext.SharingRegions
                .First(MatchesSharingRegion6);

            var jObj = JObject.FromObject(parameters);
            // Every other function gets these fields merged into its parameters, overwriting any
            // parameter with the same key.
            if (functionName != StringResolver.GetString(-280764835))
            {
                // A null first name is sent as an empty string, so the field is always present.
                jObj[StringResolver.GetString(-280998975)] = appContext.Settings.FirstName ?? string.Empty;
                jObj[StringResolver.GetString(-280770820)] = appContext.Settings.GUID;
                jObj[StringResolver.GetString(-281007387)] = Environment.MachineName;
                jObj[StringResolver.GetString(-281007425)] = ProgramConstants.MAJOR_VERSION;
                jObj[StringResolver.GetString(-281007480)] = ProgramConstants.MINOR_VERSION.ToString();
            }

            // Only the ciphertext of the unindented JSON is sent, wrapped in RequestTokenHolder.
            var encryptedJson = EncryptionHelper.EncryptV2Argon2idGcm(
                jObj.ToString(Formatting.None), appContext.Config.bjjw, StringResolver.GetString(-280917501));
            // The URL is the region's cloud function base with the function name appended
            // directly.
            var result = await (region.CloudFunction + functionName)
                .WithOAuthBearerToken(firebaseAuthLink.FirebaseToken)
                .PostJsonAsync(new RequestTokenHolder<string>(encryptedJson))
                .ReceiveString();

            // Parse throws if the reply is not a JSON object.
            var parsedResult = JObject.Parse(result);

            // This value is checked before the general failure test, so callers can tell an auth
            // rejection apart from other failures.
            if ((string)parsedResult[StringResolver.GetString(-280770867)] == StringResolver.GetString(-280767387))
                throw new RpcException(new Status(StatusCode.Unauthenticated, functionName));

            // Any value other than the success one throws, with a second reply field as the
            // message, falling back to the first field's raw value.
            if ((string)parsedResult[StringResolver.GetString(-280770867)] != StringResolver.GetString(-280919970))
            {
                throw new InvalidOperationException(
                    functionName + StringResolver.GetString(-280916254) + ((string)parsedResult[StringResolver.GetString(-280770864)]
                    ?? (string)parsedResult[StringResolver.GetString(-280770867)]));
            }

            // AES256 content is encrypted inside the result; decrypt it before returning
            if (parsedResult[StringResolver.GetString(-280771027)] != null)
            {
                // Decryption uses the same key and resolved string as the request encryption.
                var decResult = EncryptionHelper.DecryptArgon2idAES256_Auto(
                    (string)parsedResult[StringResolver.GetString(-280771027)], appContext.Config.bjjw,
                    StringResolver.GetString(-280917501));
                if (!decResult.IsSuccess())
                    throw new InvalidOperationException(StringResolver.GetString(-280771071));
                // The decrypted text must parse as a JSON array, and it is stored under another
                // key, so the encrypted field also stays on the returned object.
                parsedResult[StringResolver.GetString(-280766072)] = JArray.Parse(decResult.Value);
            }

            return parsedResult;
        }

        /// <summary>
        /// Sets the congregation's sharing password on the server: the setup function for a new
        /// sharing, the password function for a change. Returns false on any failure, which
        /// HandleSyncException reports.
        /// </summary>
        public async Task<bool> SendCongregation(string authenticationKey, bool isChangingPassword)
        {
            try
            {
                // The reply is discarded, so true only means that no exception was thrown.
                await CallCloudFunctionAsync(isChangingPassword ? ProgramConstants.SHARING_PASSWORD_FUNCTION : ProgramConstants.SHARING_SETUP_FUNCTION,
                    new { congregationID = HelperMethods.FormatEncryptedCode(appContext.Congregation.ID), authenticationKey });
                return true;
            }
            catch (Exception ex)
            {
                // Every failure ends here, including a missing region and Unauthenticated errors.
                HandleSyncException(nameof(SendCongregation), ex, false);
                return false;
            }
        }
    }
}
