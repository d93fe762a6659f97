using System;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;
using Grpc.Core;
using Flurl.Http;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using Firebase.Auth;
using MicroMvvm;

namespace NWS_Desktop.DataConnection
{
    /// <summary>
    /// Used to share between the two desktops and the website and hopefully will help to fix the issues in the sharing
    /// </summary>
    public partial class SharingConnector1 : ObservableObject
    {
        #region Authentication

        /// <summary>
        /// This refreshes the user's authentication token
        /// </summary>
        /// <returns>nothing</returns>
        public async Task CheckForAuthenticationRefreshMeta(Metadata meta)
        {
            // The token is replaced before use so the header below never carries an expired one; a
            // failed refresh throws to the caller.
            if (firebaseAuthLink.IsExpired())
                firebaseAuthLink = await firebaseAuthLink.GetFreshAuthAsync().ConfigureAwait(false);

            if (!string.IsNullOrEmpty(firebaseAuthLink.FirebaseToken))
            {
                // With no token the header is left off and the call goes out unauthenticated.
                meta.Add(ProgramConstants.AUTHORIZATION, ProgramConstants.BEARER + firebaseAuthLink.FirebaseToken);
            }
        }
        #endregion

        #region Cloud Functions
        /// <summary>
        /// This will reach out to the cloud to remove all of the shared files
        /// </summary>
        /// <returns>nothing</returns>
        public async Task DeleteAllData(string congregationId)
        {
            try
            {
                SharingStatus = SharingStatusTypes.Syncing;

                if (HelperMethods.IsValidCongregationId(congregationId) && firebaseAuthLink != null)
                {
                    // The body carries the formatted code of the app's current congregation, not
                    // the congregationId argument, which is used only for the validity check.
                    string congregationsToUpdate = HelperMethods.FormatEncryptedCode(appContext.Congregation.ID);

                    appContext.SharingSyncProgressTextSecondary = appContext.ProgramUI.DeletingAllSharedData;

                    // If no sharing region matches, the URL is only the function path, so the post
                    // fails and is handled by the catch blocks below.
                    await (appContext.SharingRegions.FirstOrDefault(MatchesSharingRegion3)?.CloudFunction + ProgramConstants.CONGREGATION_SHARING_CLOUD_FUNCTION_REMOVE_ALL_SHARED_DATA1)
                        .WithHeader(
                            ProgramConstants.API_KEY,
                            ProgramConstants.API_KEY_VALUE
                        )
                        .WithOAuthBearerToken(firebaseAuthLink.FirebaseToken)
                        .PostJsonAsync(new { congregationID = congregationsToUpdate })
                        .ReceiveString();
                }

                // This also runs when the id is invalid or no one is signed in, so the status
                // returns to Connected without any call made.
                appContext.SharingSyncProgressTextSecondary = String.Empty;

                SharingStatus = SharingStatusTypes.Connected;
            }
            catch (RpcException ex)
            {
                // Failed is set only if the handler did not deal with the error and no other step
                // has already moved the status off Syncing.
                if(!HandleSyncException(ProgramConstants.CONGREGATION_SHARING_CLOUD_FUNCTION_REMOVE_ALL_SHARED_DATA1, ex, false) && SharingStatus == SharingStatusTypes.Syncing)
                    Application.Current?.Dispatcher.Invoke(() => SharingStatus = SharingStatusTypes.Failed);
            }
            catch (Exception ex)
            {
                if (!HandleSyncException(ProgramConstants.CONGREGATION_SHARING_CLOUD_FUNCTION_REMOVE_ALL_SHARED_DATA1, ex, false) && SharingStatus == SharingStatusTypes.Syncing)
                    Application.Current?.Dispatcher.Invoke(() => SharingStatus = SharingStatusTypes.Failed);
            }
        }

        #endregion
    }
}
