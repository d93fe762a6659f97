using System;
using System.Threading;
using System.Windows;
using System.Threading.Tasks;
using Google.Apis.Auth.OAuth2;
using NWS_Desktop.UI_Objects;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Responses;

#pragma warning disable IDE0079
#pragma warning disable CA1416

/// <summary>
/// Runs the installed-app OAuth flow with a local loopback receiver; tokens are cached on disk per
/// user ID.
/// </summary>
public static class GoogleAuthorizer
{
    public static async Task<UserCredential> AuthorizeGoogleUserAsync(CongregationDataViewModel programData, string userId, CancellationToken cancellationToken)
    {
        // Get the client secrets
        var secrets = new ClientSecrets
        {
            ClientId = programData.Config.GOOGLE_CLIENT_ID,
            ClientSecret = programData.Config.GOOGLE_CLIENT_SECRET
        };

        // Create Google OAuth Authorization Code flow
        var flow = new GoogleAuthorizationCodeFlow(new GoogleAuthorizationCodeFlow.Initializer
        {
            DataStore = new Google.Apis.Util.Store.FileDataStore(ProgramConstants.NW_SCHEDULER_FOLDER, true),
            Scopes = new string[] { StringResolver.GetString(-281013913) },
            ClientSecrets = secrets
        });

        // Create a local receiver for the OAuth redirect URI
        var codeReceiver = new LocalServerCodeReceiver();

        var authorizationCodeApp = new AuthorizationCodeInstalledApp(flow, codeReceiver);
        // May open a browser and wait for consent when no usable token is cached for this user.
        var credential = await authorizationCodeApp.AuthorizeAsync(userId, cancellationToken);

        // Check if token refresh is needed
        if (credential.Token.IsStale)
        {
            try
            {
                // Attempt to refresh the token
                var tokenResponse = await credential.RefreshTokenAsync(cancellationToken);
                // A false result means no fresh token, which is treated as a failure instead of
                // returning a stale credential.
                if (!tokenResponse)
                {
                    throw new InvalidOperationException(StringResolver.GetString(-281013930));
                }
            }
            catch (OperationCanceledException)
            {
                // Token refresh was cancelled, exit the method
                throw;
            }
            catch (Exception ex) when (!(ex is TokenResponseException))
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    new PublicSpeakerSharing.MessageDialog5(StringResolver.GetString(-281013827), string.Empty) { Owner = Application.Current.MainWindow }.ShowDialog();
                });
                throw;
            }
        }

        return credential;
    }
}
