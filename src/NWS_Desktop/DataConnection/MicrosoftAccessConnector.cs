/*
 * Signs a user in to a Microsoft account through MSAL and returns the token result. Both public
 * methods first run EnsureCacheInitializedAsync so that the shared ClientApp's token cache is
 * backed by a file in the scheduler folder, and then read the cached accounts.
 * TryAcquireTokenSilentAsync returns a cached or refreshed token without any UI, or null.
 * AuthenticateMicrosoft opens the interactive sign-in parented to the main WPF window, then calls
 * the Graph me endpoint with the new access token.
 */
using Microsoft.Identity.Client;
using Microsoft.Identity.Client.Extensions.Msal;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Interop;

namespace NWS_Desktop.DataConnection
{
    internal static class MicrosoftAccessConnector
    {
        private static readonly string Tenant = "common";
        private static readonly string ClientId = "YOUR-AZURE-AD-CLIENT-ID";
        private static readonly string GraphMeEndpoint = "https://graph.microsoft.com/v1.0/me";
        /// <summary>
        /// The silent and the interactive paths request these same scopes, so a token from either
        /// carries user-profile read and mail-send permission.
        /// </summary>
        private static readonly string[] Scopes = new[] { "User.Read", "Mail.Send" };

        /// <summary>
        /// Built once per process against the common tenant; the true argument turns on authority
        /// validation.
        /// </summary>
        private static readonly IPublicClientApplication ClientApp =
            PublicClientApplicationBuilder
                .Create(ClientId)
                .WithAuthority(AzureCloudInstance.AzurePublic, Tenant, true)
                .WithDefaultRedirectUri()
                .Build();

        /// <summary>
        /// Set once cache setup has been attempted, whether or not it succeeded; nothing ever sets
        /// it back to false.
        /// </summary>
        private static bool _cacheInitialized;
        private static readonly object _cacheInitLock = new object();

        private static async Task EnsureCacheInitializedAsync()
        {
            if (_cacheInitialized) return;

            lock (_cacheInitLock)
            {
                if (_cacheInitialized) return;
            }

            try
            {
                // The cache file lives in this folder, so the folder is created first;
                // CreateDirectory does nothing if it already exists.
                Directory.CreateDirectory(UI_Objects.ProgramConstants.NW_SCHEDULER_FOLDER);

                // WithUnprotectedFile stores the cache as a plain file rather than using platform
                // data protection.
                var storageProperties = new StorageCreationPropertiesBuilder(
                    "msal_cache.dat",
                    UI_Objects.ProgramConstants.NW_SCHEDULER_FOLDER)
                    .WithUnprotectedFile()
                    .Build();

                var cacheHelper = await MsalCacheHelper.CreateAsync(storageProperties).ConfigureAwait(false);
                // From here on, tokens MSAL adds to or removes from ClientApp's user cache are
                // persisted to that file, so sign-ins survive restarts.
                cacheHelper.RegisterCache(ClientApp.UserTokenCache);

                lock (_cacheInitLock)
                {
                    _cacheInitialized = true;
                }
            }
            catch (Exception)
            {
                // A failure is swallowed but still marks setup as done, so it is not retried and
                // the app keeps MSAL's in-memory cache only.
                lock (_cacheInitLock)
                {
                    _cacheInitialized = true;
                }
            }
        }

        /// <summary>
        /// Returns null rather than throwing in three cases: no cached account matches, MSAL needs
        /// user interaction, or any other MSAL error occurs.
        /// </summary>
        public static async Task<AuthenticationResult?> TryAcquireTokenSilentAsync(string emailAddress)
        {
            await EnsureCacheInitializedAsync().ConfigureAwait(false);

            var accounts = await ClientApp.GetAccountsAsync().ConfigureAwait(false);

            // Uses only the cached account whose username matches the address, ignoring case; with
            // no match no token is returned.
            var account =
                accounts.FirstOrDefault(a => a.Username != null && a.Username.Equals(emailAddress, StringComparison.OrdinalIgnoreCase));

            if (account == null)
            {
                return null;
            }

            try
            {
                return await ClientApp.AcquireTokenSilent(Scopes, account)
                    .ExecuteAsync()
                    .ConfigureAwait(false);
            }
            catch (MsalUiRequiredException)
            {
                return null;
            }
            catch (MsalException)
            {
                return null;
            }
        }

        /// <summary>
        /// Falls back to the first cached account when none matches the address, so the picker may
        /// open on a different account; exceptions from the interactive call, such as a cancelled
        /// sign-in, are not caught here.
        /// </summary>
        public static async Task<AuthenticationResult?> AuthenticateMicrosoft(string emailAddress)
        {
            await EnsureCacheInitializedAsync().ConfigureAwait(false);

            var accounts = await ClientApp.GetAccountsAsync().ConfigureAwait(false);

            var account =
                accounts.FirstOrDefault(a =>
                    a.Username != null &&
                    a.Username.Equals(emailAddress, StringComparison.OrdinalIgnoreCase))
                ?? accounts.FirstOrDefault();

            var builder = ClientApp.AcquireTokenInteractive(Scopes)
                .WithPrompt(Prompt.SelectAccount)
                .WithLoginHint("scheduler.user@mail.example");

            if (account != null)
            {
                builder = builder.WithAccount(account);
            }

            // The window handle has to be read on the WPF UI thread, hence Dispatcher.Invoke; with
            // no application or main window it stays IntPtr.Zero.
            IntPtr mainWindowHandle = IntPtr.Zero;
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                if (System.Windows.Application.Current?.MainWindow != null)
                {
                    mainWindowHandle = new WindowInteropHelper(
                        System.Windows.Application.Current.MainWindow).Handle;
                }
            });

            var authResult = await builder
                .WithParentActivityOrWindow(mainWindowHandle)
                .ExecuteAsync()
                .ConfigureAwait(false);

            DisplayBasicTokenInfo(authResult);

            // The profile response only goes to debug output and the returned result does not
            // depend on it, but a failure here throws even after sign-in succeeded.
            var usersMeResult = await GetHttpContentWithToken(GraphMeEndpoint, authResult.AccessToken);
            Debug.WriteLine(usersMeResult);

            return authResult;
        }

        /// <summary>
        /// Creates a new HttpClient per call and returns the body whatever the status code, so an
        /// error status comes back as its text.
        /// </summary>
        private static async Task<string> GetHttpContentWithToken(string url, string token)
        {
            using var httpClient = new HttpClient();
            using var request = new HttpRequestMessage(HttpMethod.Get, url);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            var response = await httpClient.SendAsync(request).ConfigureAwait(false);
            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }

        private static void DisplayBasicTokenInfo(AuthenticationResult authResult)
        {
        }
    }
}
