/*
 * Authenticates the client against a cloud function by posting a token built from the congregation
 * ID and an access key. It returns the parsed response with an error message that is empty on
 * success.
 */
using Firebase.Auth;
using Flurl.Http;
using Google.Api.Gax.Grpc;
using Google.Cloud.Firestore;
using MicroMvvm;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using System;
using System.Threading.Tasks;


/*****************************************************************************
 * AppConnector.cs - Provides all the cloud connectivity for the application's
 *                   members.
 *****************************************************************************/



namespace NWS_Desktop.DataConnection
{
    public partial class AppConnector : ObservableObject
    {
        /// <summary>
        /// Reads congregationData.Congregation.ID, so that state must be loaded before calling. Any
        /// exception from hashing, token building or the request is caught below.
        /// </summary>
        public async Task<(AuthResponse, string)> GetAuthenticationToken(ServerEnvironment cloudConfig, string accessKey)
        {
            try
            {
                // Each input is SHA-384 hashed to hex on its own, the two digests are joined, and
                // the joined string is hashed again.
                var hashAccessKey = EncryptionHelper.Sha384Hex(EncryptionHelper.Sha384Hex(congregationData.Congregation.ID) + EncryptionHelper.Sha384Hex(accessKey));
                var authToken = CreateAuthenticationToken(hashAccessKey);
                var sendPacket = new RequestTokenHolder<string>(authToken);

                var authenticateData = await (cloudConfig.CloudFunctions + ProgramConstants.NW_PUBLISHER_CLOUD_FUNCTION_AUTHENTICATE_CLIENT).WithHeader("Access-Control-Allow-Origin", "*").PostJsonAsync(sendPacket)
                    .ReceiveJson<AuthResponse>();
                AuthResponse cloudResult = authenticateData;

                // The empty second element marks success, while the failure path always returns
                // non-empty text.
                return (cloudResult, string.Empty);
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Failure when authenticating client with BRILEVIO cloud.", () => ex, true);
                // A default AuthResponse is returned, with the full exception text appended to the
                // message.
                return (new AuthResponse(), "Failed to connect to BRILEVIO Cloud " + ex.ToString());
            }
        }
    }
}
