using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;
using System.Windows.Interop;
using System.Threading.Tasks;
using System.Linq;
using Microsoft.Identity.Client;
using Microsoft.Identity.Client.Extensions.Msal;
using NWS_Desktop.UI_Objects;
using System.Threading;
using System;
using System.IO;

// This helper uses the Microsoft Authentication Library (MSAL) to obtain a security token
// from Azure AD for accessing a Microsoft Graph resource, and then make an authorized
// request to the web service with the token.

// To change from Microsoft public cloud to a national cloud, use another value of AzureCloudInstance

internal static class AuthService
{
    /// <summary>
    /// Set to true after the first attempt even when it fails, so a cache setup failure is never
    /// retried and tokens stay in memory only.
    /// </summary>
    static bool cacheHelperRegistered;

    private static readonly string Tenant = "common";
    private static readonly string GraphApiEndpoint = "https://graph.microsoft.com/v1.0/me";
    private static readonly string ClientId = "YOUR_CLIENT_ID";

    // Configure the MSAL client
    static readonly IPublicClientApplication PublicClientApp = PublicClientApplicationBuilder
           .Create(ClientId)
           .WithAuthority(AzureCloudInstance.AzurePublic, Tenant)
           .WithDefaultRedirectUri()
           .Build();

    // Scopes that'll allow us to access Microsoft Graph
    private static readonly string[] Scopes = new string[] { "user.read", "Mail.Send" };

    // Lock used to ensure that cache is registered only once
    static readonly object cacheLock = new object();

    /// <summary>
    /// RegisterCache registers the MSAL token cache with a file-backed cache helper so that
    /// tokens persist between sessions, providing a near seamless user experience.
    /// </summary>
    private static async Task RegisterCache()
    {
        // nothing to do if the cacheHelper is already registered
        if (cacheHelperRegistered == true)
            return;

        // if the cache has not yet been registered, we'll perform a double-check locking sequence
        lock (cacheLock)
        {
            if (cacheHelperRegistered == true)
                return;
        }

        try
        {
            Directory.CreateDirectory(ProgramConstants.NW_SCHEDULER_FOLDER);
            var storageProperties = new StorageCreationPropertiesBuilder("NWSchedulerTokenCache.dat", ProgramConstants.NW_SCHEDULER_FOLDER).Build();
            MsalCacheHelper cacheHelper = await MsalCacheHelper.CreateAsync(storageProperties).ConfigureAwait(false);
            cacheHelper.RegisterCache(PublicClientApp.UserTokenCache);

            // now that we've registered, lock again to release other threads
            lock (cacheLock)
                cacheHelperRegistered = true;
        }
        catch (Exception)
        {
            // Marks the cache as registered after a failure, so sign-in carries on without a
            // persistent cache.
            lock (cacheLock)
                cacheHelperRegistered = true;
            // app developers should  log exceptions caught from cache MSALs here
        };
    }

    /// <summary>
    /// Acquires a token for Microsoft Graph silently from the token cache.
    /// </summary>
    /// <param name="accountIdentifier">The email address or user principle name of the user to acquire a token for.</param>
    /// <param name="cancellationToken">A System.Threading.CancellationToken object that represents a request for cancel this operation.</param>
    public static async Task<AuthenticationResult> AcquireTokenSilentAsync(string accountIdentifier, CancellationToken cancellationToken)
    {
        // The file cache must be registered before accounts are read, or accounts saved in earlier
        // sessions would not be found.
        await RegisterCache().ConfigureAwait(false);
        cancellationToken.ThrowIfCancellationRequested();
        var accounts = await PublicClientApp.GetAccountsAsync().ConfigureAwait(false);
        // Uses only the cached account whose username matches case-insensitively; with no match
        // no token is returned.
        var firstAccount = accounts.FirstOrDefault(a => a.Username != null && a.Username.Equals(accountIdentifier, System.StringComparison.OrdinalIgnoreCase));
        if (firstAccount == null)
        {
            // Null means an interactive sign-in is needed: no cached account, UI required, or
            // another MSAL failure.
            return null;
        }

        try
        {
            var authResult = await PublicClientApp.AcquireTokenSilent(Scopes, firstAccount)
                                                .ExecuteAsync(cancellationToken: cancellationToken).ConfigureAwait(false);
            return authResult;
        }
        catch (MsalUiRequiredException)
        {
            return null;
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (MsalException)
        {
            // A cancelled request can surface as an MsalException; checking the token here turns
            // it back into cancellation.
            cancellationToken.ThrowIfCancellationRequested();
            return null;
        }
    }


    /// <summary>
    /// Prompts the user to sign in, owned by the WPF main window when one exists, and returns null
    /// when the user cannot be signed in.
    /// </summary>
    public static async Task<AuthenticationResult> AcquireTokenInteractiveAsync(string accountIdentifier, CancellationToken cancellationToken)
    {
        IntPtr parentWindowHandle = IntPtr.Zero;
        if (Application.Current?.MainWindow != null)
        {
            // Setting the owner window keeps the sign-in dialog tied to the app; IntPtr.Zero
            // leaves it without an owner.
            parentWindowHandle = new WindowInteropHelper(Application.Current.MainWindow).Handle;
        }
        AuthenticationResult authResult;
        try
        {
            //The first use of this code requires an interactive sign-in.
            //Use the token if the user is not prompted, otherwise interactively prompt to sign-in.
            authResult = await PublicClientApp.AcquireTokenInteractive(Scopes)
                                                .WithAccount(await PublicClientApp.GetAccountAsync(accountIdentifier))
                                                .WithParentActivityOrWindow(parentWindowHandle) // optionally (vital for desktop/mobile apps): .WithParentActivityOrWindow(...) //
                                                .WithAuthority(AzureCloudInstance.AzurePublic, Tenant)
                                                .ExecuteAsync(cancellationToken: cancellationToken).ConfigureAwait(false);
            // After a successful prompt, the result is discarded if the cache still holds no
            // account.
            var accounts = await PublicClientApp.GetAccountsAsync();
            var firstAccount = accounts.FirstOrDefault(a => a.Username != null && a.Username.Equals(accountIdentifier, System.StringComparison.OrdinalIgnoreCase))
                             ?? accounts.FirstOrDefault();
            if (firstAccount == null)
            {
                return null;
            }
            return authResult;
        }
        catch (MsalUiRequiredException)
        {
            //see https://github.com/AzureAD/microsoft-authentication-library-for-dotnet/wiki/Exceptions
            return null;

        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (MsalException)
        {
            cancellationToken.ThrowIfCancellationRequested();
            authResult = null;
        }
        return authResult;
    }

    /// <summary>
    /// Calls a web API with the access token and returns the response body.
    /// </summary>
    private static async Task<string> CallGraphAPIAsync(string url, string accessToken, CancellationToken cancellationToken)
    {
        using (var httpClient = new HttpClient())
        {
            using (var request = new HttpRequestMessage(HttpMethod.Get, url))
            {
                //Set the Authorization header
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                //Get response
                var response = await httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            }
        }
    }
}
