/*
 * Downloads the congregation's shared person records from the sharing platform's cloud function,
 * decrypts each one and replaces appContext.SharedPersons with the result on the UI thread. It
 * also checks the user's own shared person, posts an encrypted client-verification payload and
 * downloads decrypted administration logs. The download holds listenerLock for its whole run and
 * retries once with a refreshed Firebase token after a permission-denied result. A row that fails
 * falls back to the locally known person, unless it is the user's own row, which ends the
 * download. Download and verification failures go to HandleSyncException, while administration log
 * failures are only written to the diagnostic log. ValidateCurrentSharedPerson reads the
 * collection that the download replaces.
 */
#region Using Directives

using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using NWS_Desktop.Models;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Firebase.Auth;
using Grpc.Core;
using Flurl.Http;
using MicroMvvm;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

#endregion

namespace NWS_Desktop.DataConnection
{
    /// <summary>
    /// All of the interactions needed to connect to the sharing platform.
    /// </summary>
    public partial class SharingConnector1 : ObservableObject
    {
        #region Initial Connect Region

        /// <summary>
        /// Downloads the records needed to populate the person information.
        /// </summary>
        /// <param name="Stopwatch">Timer used to write the startup log entries, or null to skip them</param>
        /// <returns>The startup log written while downloading the data</returns>
        public async Task<string> ReceiveSharedPersonObjectsAsync(System.Diagnostics.Stopwatch Stopwatch)
        {
            // Despite its name, this holds the startup log text that the method returns. It grows
            // only when a Stopwatch is passed, and it is returned even when a failure path leaves
            // early.
            string errors = string.Empty;
            #region Syncronize Database Action

            // Captured at entry: while the initial sync has not completed, the outer catch blocks
            // ask HandleSyncException to show the startup dialog.
            bool showStartupDialog = !appContext.SharingConnectedInitialSyncCompleted;
            // The lock is held until the finally block, so a concurrent caller waits. The early
            // returns inside the try still pass through finally and release it.
            await listenerLock.WaitAsync();
            #endregion
            try
            {
                try
                {
                    #region Function Call

                    // The first region accepted by MatchesSharingRegion2 supplies the base URL of
                    // the cloud function.
                    var sharedRegion = appContext.SharingRegions.FirstOrDefault(MatchesSharingRegion2);
                    if (sharedRegion == null || firebaseAuthLink == null || string.IsNullOrWhiteSpace(firebaseAuthLink.FirebaseToken))
                    {
                        // A missing region, auth link or token is reported as an Unauthenticated
                        // RpcException, which the outer RpcException catch passes to
                        // HandleSyncException.
                        throw new RpcException(new Status(StatusCode.Unauthenticated, ProgramConstants.CONGREGATION_SHARING_NOT_SETUP_PROPERLY));
                    }

                    var function = $"{sharedRegion.CloudFunction}{ProgramConstants.CONGREGATION_SHARING_CLOUD_FUNCTION_DOWNLOAD_SHARED_PERSONS1}";

                    // Retry only on permission-denied with a forced token refresh
                    AuthResponse response = null;
                    // Sends at most two requests. If attempt 0 returns permission-denied, the
                    // token is refreshed and attempt 1 is sent. If attempt 1 is also denied, the
                    // loop ends with that response, and the result check below turns it into an
                    // Unauthenticated RpcException.
                    for (int attempt = 0; attempt < 2; attempt++)
                    {
                        // The 30-second timeout applies to each attempt. Flurl throws on a timeout
                        // or on a non-success HTTP status, and that exception reaches the general
                        // catch rather than the retry logic.
                        response = await function
                            .WithTimeout(TimeSpan.FromSeconds(30))
                            .WithOAuthBearerToken(firebaseAuthLink.FirebaseToken)
                            .WithHeader(ProgramConstants.CUSTOM_HEADER_CONTENT_TYPE, ProgramConstants.CUSTOM_HEADER_CONTENT_TYPE_JSONENCODED)
                            .PostJsonAsync(new
                            {
                                congregationUID = HelperMethods.FormatEncryptedCode(pendingCongregationId),
                            }).ReceiveJson<AuthResponse>();

                        // Stop retrying if the response comes back ok - don't need to see if we try again
                        if (!string.Equals(response?.result, ProgramConstants.CUSTOM_CLOUD_FUNCTION_MESSAGE_PERMISSION_DENIED, StringComparison.Ordinal))
                        {
                            // Any result other than permission-denied ends the loop at once,
                            // including a null response or a null result.
                            break;
                        }

                        // Only retry if the response was PERMISSION denied on the first attempt
                        if (attempt == 0 && string.Equals(response?.result, ProgramConstants.CUSTOM_CLOUD_FUNCTION_MESSAGE_PERMISSION_DENIED, StringComparison.Ordinal))
                        {
                            // Retry with a fresh token
                            FirebaseAuthLink freshAuth = await firebaseAuthLink.GetFreshAuthAsync();
                            // Replacing the field means later calls in this class also send the
                            // refreshed token.
                            firebaseAuthLink = freshAuth;
                            continue;
                        }
                    }

                    #endregion

                    #region Decrypt Each Shared Person

                    // A null response or a non-OK result stops the download before any row is
                    // processed, so appContext.SharedPersons keeps its previous contents.
                    if (response == null || !string.Equals(response.result, ProgramConstants.CUSTOM_CLOUD_FUNCTION_MESSAGE_OK, StringComparison.Ordinal))
                    {
                        // Response exists, and not OK. Throw response message
                        string resultMessage = string.IsNullOrWhiteSpace(response?.result) ? ProgramConstants.CUSTOM_CLOUD_FUNCTION_MESSAGE_GENERIC_ERROR : response.result;
                        // The server's error text is appended after a blank line, and only when
                        // the server supplied one.
                        string errorMessage = string.IsNullOrWhiteSpace(response?.errorMessage) ? string.Empty : $"\n\n{response.errorMessage}";

                        // A denial that survives the retry becomes an Unauthenticated
                        // RpcException; any other result becomes an InvalidOperationException.
                        // Both end at HandleSyncException with showStartupDialog.
                        if (resultMessage == ProgramConstants.CUSTOM_CLOUD_FUNCTION_MESSAGE_PERMISSION_DENIED)
                        {
                            throw new RpcException(new Status(StatusCode.Unauthenticated, resultMessage));
                        }
                        throw new InvalidOperationException($"Error occurred while downloading shared persons data from sharing platform. The response is:\n{resultMessage}{errorMessage}");
                    }

                    // Decrypt the each shared person
                    List<PersonDataRemoval> rows = response.sharedPersons ?? new List<PersonDataRemoval>();
                    // A null row list becomes empty. With zero rows the loop is skipped and the
                    // self-person check below then fails.
                    List<SharedPerson> decryptedPersons = new List<SharedPerson>();

                    // 1. Log the time the function completed
                    if (Stopwatch != null)
                    {
                        // Appends one startup log line holding the elapsed time and the number of
                        // rows received.
                        errors = errors +
                            StringResolver.GetString(-280767183) + Stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) +
                            StringResolver.GetString(-280765925) + rows.Count +
                            StringResolver.GetString(-280765848) +
                            Environment.NewLine;
                    }

                    foreach (PersonDataRemoval row in rows)
                    {
                        // Each row has its own try, so one bad row is logged or replaced without
                        // stopping the remaining rows.
                        try
                        {
                            #region Parse The ID

                            // A non-numeric, zero or negative id is thrown into the row catch. For
                            // example, "abc" is logged and then looked up among the local persons
                            // by its text.
                            if (!int.TryParse(row.personID, out int parsedID) || parsedID <= 0)
                            {
                                // We can't identify who this person is, so skip
                                throw new JsonSerializationException(ProgramConstants.SHARING_PERSON_DATA_INVALID_ID);
                            }
                            #endregion

                            // Rows with data are decrypted and deserialized. Rows with blank data
                            // become placeholder persons that carry only an id, a name and the
                            // deletion flag.
                            if (!string.IsNullOrWhiteSpace(row.data))
                            {
                                #region HMAC + Secure decryption

                                // Decrypt & decompress (HMAC verified during decrypt)
                                EncryptionHelper.CryptoResult dec = EncryptionHelper.DecryptDecompressSharedData(appContext, pendingCongregationId, row.data);
                                #endregion
                                // A failed decryption goes to the else branch, which throws into
                                // the row catch with the helper's error text.
                                if (dec.IsSuccess())
                                {
                                    string json = dec.Value;

                                    #region Parse JSON

                                    var dataObj = JObject.Parse(json);
                                    // The row's id overwrites any ID inside the decrypted payload,
                                    // so the deserialized person always matches its row.
                                    dataObj[nameof(SharedPerson.ID)] = parsedID; // Keep the ID
                                    #endregion

                                    #region Create Shared Person
                                    SharedPerson person;
                                    try
                                    {
                                        // The exception filter below catches JsonException only
                                        // for the user's own row. Deserialization failures for
                                        // anyone else fall through to the row catch.
                                        person = dataObj.ToObject<SharedPerson>();
                                    }
                                    catch (JsonException jex) when (parsedID == appContext.Settings.SharedPersonID)
                                    {
                                        // Custom deserialization only when deserializing self person
                                        UserAccess userAccess = dataObj[nameof(appContext.UserAccess)]?.ToObject<UserAccess>();
                                        // Without UserAccess the original exception is rethrown.
                                        // Because this is the user's own row, the row catch then
                                        // ends the download.
                                        if (userAccess == null) throw;

                                        DiagnosticLogger.WriteErrorLog("Deserializing self person custom :-" + jex, jex, nameof(ReceiveSharedPersonObjectsAsync), false);
                                        // A minimal self person built from the stored UserAccess
                                        // and the settings email can still pass the self-person
                                        // check after the loop.
                                        person = new SharedPerson
                                        {
                                            ID = parsedID,
                                            UserAccess = userAccess,
                                            Email = appContext.Settings.Email
                                        };
                                    }
                                    #endregion
                                    if (person != null)
                                    {
                                        // 2. Log the decrypted person's ID
                                        if (Stopwatch != null)
                                        {
                                            // Appends a startup log line with the elapsed time and
                                            // the decoded person's id.
                                            errors = errors +
                                                StringResolver.GetString(-280767183) + Stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) +
                                                StringResolver.GetString(-280771078) + person.ID +
                                                Environment.NewLine;
                                        }

                                        // This parse already succeeded at the top of the row, so
                                        // personID equals parsedID here.
                                        int.TryParse(row.personID, out int personID);
                                        person.ID = personID;

                                        #region Set Person Full Name

                                        try
                                        {
                                            // If the name lookup fails, the error is logged and
                                            // FullNameReverse keeps whatever the payload set.
                                            person.FullNameReverse = appContext.GetFullNameReverse(person.ID);
                                        }
                                        catch (Exception ex)
                                        {
                                            DiagnosticLogger.WriteErrorLog(ProgramConstants.STARTUP_LOG_ENTRY_EXCEPTION_GETTING_REGION + ex, ex, nameof(ReceiveSharedPersonObjectsAsync), false);
                                        }
                                        #endregion

                                        // These row-level fields override the decrypted payload.
                                        // FirstConnect is forced to false, and Devices is never
                                        // left null.
                                        person.RemotelyDeleteData = row.remotelyDeleteData;
                                        person.FirstConnect = false;
                                        person.ExpiryDate = row.expiryDate;
                                        person.Devices = row.devices ?? new List<SharedPersonDevice>();
                                        decryptedPersons.Add(person);
                                    }
                                    else
                                    {
                                        // Person was null
                                        throw new InvalidOperationException($"Decoded shared data for person [{row.personID}] was null.");
                                    }
                                }
                                else
                                {
                                    // Decryption failed, or integrity/auth error occurred so can't process a person
                                    throw new InvalidOperationException($"Could not process shared person [{row.personID}] because there was a decryption issue - {dec.GetError()}");
                                }
                            }
                            else
                            {
                                #region Process Removed Person

                                // Either a requested person from a district, or a blank person (data was null or empty)
                                var person = new SharedPerson();
                                // The parse cannot fail here because the row already passed the id
                                // check. This person has no UserAccess, so it can never satisfy
                                // the self-person check.
                                int.TryParse(row.personID, out int personID);
                                person.ID = personID;

                                try
                                {
                                    person.FullNameReverse = appContext.GetFullNameReverse(person.ID);
                                }
                                catch (Exception ex)
                                {
                                    DiagnosticLogger.WriteErrorLog(ProgramConstants.STARTUP_LOG_ENTRY_EXCEPTION_GETTING_REGION + ex, ex, nameof(ReceiveSharedPersonObjectsAsync), false);
                                }

                                // Only the deletion flag is copied here; expiry and devices stay
                                // at their defaults for placeholder persons.
                                person.RemotelyDeleteData = row.remotelyDeleteData;

                                // 3. Log the removed person's blank or districted ID
                                if (Stopwatch != null)
                                {
                                    // Appends a startup log line with the elapsed time and the
                                    // placeholder person's id.
                                    errors = errors +
                                        StringResolver.GetString(-280767183) + Stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) +
                                        StringResolver.GetString(-280771251) + personID +
                                        Environment.NewLine;
                                }
                                decryptedPersons.Add(person);
                                #endregion
                            }
                        }
                        catch (Exception ex)
                        {
                            // If the failing person is the sharing user, the download cannot continue
                            if (int.TryParse(row.personID, out int personID) && personID == appContext.Settings.SharedPersonID)
                            {
                                #region Log Exception

                                // A failure on the user's own row reports the error with the
                                // dialog and returns the log so far. appContext.SharedPersons is
                                // not replaced, and finally still releases the lock.
                                HandleSyncException(nameof(ReceiveSharedPersonObjectsAsync), ex, true);
                                return errors;
                                #endregion
                            }

                            #region Log Person Exception
                            // Failures on other rows are only logged, and processing continues
                            // with the next row.
                            DiagnosticLogger.WriteErrorLog(ProgramConstants.SHARING_ERROR_EXCEPTION_DECRYPT_PERSON_DATA + row.personID + ProgramConstants.SHARING_ERROR_EXCEPTION_ORIGINAL_MESSAGE + ex, ex, nameof(ReceiveSharedPersonObjectsAsync), false);
                            #endregion
                            // Fall back to the locally known version of the person
                            SharedPerson personToAdd = appContext.SharedPersons.FirstOrDefault(a => row.personID == a.ID.ToString());
                            // The local match compares the row's text with ID.ToString(). When no
                            // local person matches, the row is simply absent from the new list.
                            if (personToAdd != null)
                                decryptedPersons.Add(personToAdd);
                        }
                    }
                    // The user's own person must have the settings id, must not be flagged for
                    // remote deletion and must carry UserAccess.
                    SharedPerson selfPerson = decryptedPersons.FirstOrDefault(a => a.ID == appContext.Settings.SharedPersonID && !a.RemotelyDeleteData && a.UserAccess != null);

                    #region Validation Check

                    // Validate we got the user information we need, as this section dealing with the sharing user's Self SharedPerson,
                    if (selfPerson == null)
                    {
                        // Without a usable self person the error is shown with the dialog,
                        // whatever the initial sync state was, and the collection keeps its
                        // previous contents.
                        HandleSyncException(nameof(ReceiveSharedPersonObjectsAsync),
                            new InvalidOperationException(ProgramConstants.SHARING_EXCEPTION_CANNOT_LOAD_CONGRESULT),
                            true);
                        return errors;
                    }
                    #endregion

                    #region Process Decrypted Persons On UI Thread

                    // Dispatcher.Invoke blocks until the UI thread has assigned the collection.
                    // The collection is replaced once, after all rows have been handled, so
                    // observers see a single change.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        appContext.SharedPersons = new System.Collections.ObjectModel.ObservableCollection<SharedPerson>(decryptedPersons);
                    });
                    #endregion

                    #endregion
                }
                catch (RpcException ex)
                {
                    #region Log Grpc Exception

                    // The dialog appears only if the initial sync had not completed when this call
                    // began.
                    HandleSyncException(nameof(ReceiveSharedPersonObjectsAsync), ex, showStartupDialog);
                    #endregion
                }
                catch (Exception ex)
                {
                    #region Log General Exception

                    // Handled the same way as the RpcException above, including HTTP and timeout
                    // errors raised by Flurl.
                    HandleSyncException(nameof(ReceiveSharedPersonObjectsAsync), ex, showStartupDialog);
                    #endregion
                }
            }
            finally
            {
                listenerLock.Release();
            }

            // The log is returned on success and after handled failures alike; callers cannot tell
            // the two apart from this value.
            return errors;
        }

        /// <summary>
        /// The user's own shared person must be present, not flagged for remote deletion and carry
        /// access data; its access then becomes the user's. Otherwise the failure is reported.
        /// </summary>
        public void ValidateCurrentSharedPerson()
        {
            // The collection checked here is the one last assigned by
            // ReceiveSharedPersonObjectsAsync.
            SharedPerson selfPerson = appContext.SharedPersons.FirstOrDefault(IsActiveSharedPerson);
            if (selfPerson == null)
                HandleSyncException(nameof(ValidateCurrentSharedPerson), new InvalidOperationException(ProgramConstants.SHARING_EXCEPTION_CANNOT_LOAD_CONGRESULT), true);
            else
                appContext.SetUserAccess(selfPerson.UserAccess);
        }

        /// <summary>
        /// Sends the encrypted payload to the sharing platform to verify the client.
        /// </summary>
        /// <param name="payload">The payload to encrypt and send</param>
        /// <returns>True/False depending on if the request succeeded or not</returns>
        public async Task<bool> VerifyClient(string payload)
        {
            try
            {
                // The payload is encrypted with an empty second argument before it is sent.
                string encryptedSharedPersonIDs = EncryptAuthPayload(payload, string.Empty);
                // No bearer token is attached, and the response body is ignored: success means
                // only that no exception was thrown. If no region matches, the URL is just the
                // function suffix.
                await $"{appContext.SharingRegions.FirstOrDefault(MatchesSharingRegion4)?.CloudFunction}{ProgramConstants.CONGREGATION_SHARING_CLOUD_FUNCTION_VERIFY_CLIENT2}"
                    .WithHeader(ProgramConstants.CUSTOM_HEADER_CONTENT_TYPE, ProgramConstants.CUSTOM_HEADER_CONTENT_TYPE_JSONENCODED)
                    .PostJsonAsync(new
                    {
                        sharedPersonIds = encryptedSharedPersonIDs
                    });
                return true;
            }
            catch (RpcException ex)
            {
                // The status moves to Failed only when HandleSyncException returns false and a
                // sync is in progress. The method returns false either way.
                if (!HandleSyncException(nameof(VerifyClient),
                    ex,
                    false) && SharingStatus == SharingStatusTypes.Syncing)
                {
                    // When there is no Application.Current, the status is left unchanged.
                    Application.Current?.Dispatcher.Invoke(() => { return SharingStatus = SharingStatusTypes.Failed; });
                }
                return false;
            }
            catch (Exception ex)
            {
                if (!HandleSyncException(nameof(VerifyClient),
                    ex,
                    false) && SharingStatus == SharingStatusTypes.Syncing)
                {
                    // Same handling as the RpcException branch: false is returned whether or not
                    // the status changes.
                    Application.Current?.Dispatcher.Invoke(() => { return SharingStatus = SharingStatusTypes.Failed; });
                }
                return false;
            }
        }

        /// <summary>
        /// Retrieves the admin logs from the sharing platform for the administration.
        /// </summary>
        /// <returns>List of admin logs</returns>
        public async Task<List<string>> DownloadAdministrationLogs()
        {
            // This list is returned empty when there is no auth link, the congregation id is
            // invalid, the call fails or decryption fails.
            var resultLogs = new List<string>();
            try
            {
                // Ensure shared/administrator
                if (firebaseAuthLink != null && HelperMethods.IsValidCongregationId(appContext.Congregation.ID))
                {
                    #region Build the request

                    // The formatted congregation id is encrypted with the config SharingKey and
                    // CONFIG_SALT, and the same key and salt are used below to decrypt the reply.
                    string congregationUID = HelperMethods.FormatEncryptedCode(appContext.Congregation.ID);

                    // Serialize the payload
                    string encryptedPayload = EncryptionHelper.EncryptV2Argon2idGcm(congregationUID, appContext.Config.SharingKey, ProgramConstants.CONFIG_SALT);
                    #endregion

                    #region Call Function

                    var function = $"{appContext.SharingRegions.FirstOrDefault(MatchesSharingRegion8)?.CloudFunction}{ProgramConstants.CONGREGATION_SHARING_CLOUD_FUNCTION_DOWNLOAD_ADMINISTRATION_LOGS1}";

                    // Unlike the shared-person download, this request sets no timeout and makes no
                    // token-refresh retry.
                    var response = await function
                        .WithHeader(ProgramConstants.CUSTOM_HEADER_CONTENT_TYPE, ProgramConstants.CUSTOM_HEADER_CONTENT_TYPE_JSONENCODED)
                        .WithOAuthBearerToken(firebaseAuthLink.FirebaseToken)
                        .PostJsonAsync(new
                        {
                            // Send the encrypted payload and HMAC
                            payload = encryptedPayload,
                        }).ReceiveJson<AuthResponse>();

                    // Continue if successful
                    if (response.result == ProgramConstants.CUSTOM_CLOUD_FUNCTION_MESSAGE_OK && !string.IsNullOrWhiteSpace(response.encryptedAdminLogs))
                    {
                        // Decrypt the result
                        EncryptionHelper.CryptoResult decryptionResult = EncryptionHelper.DecryptArgon2idAES256_Auto(response.encryptedAdminLogs, appContext.Config.SharingKey, ProgramConstants.CONFIG_SALT);

                        // A successful, non-blank result is split on both line-segment constants,
                        // and empty entries are dropped, so blank lines never appear in the list.
                        if (decryptionResult.IsSuccess() && !string.IsNullOrWhiteSpace(decryptionResult.Value))
                        {
                            resultLogs = decryptionResult.Value.Split(new[] { ProgramConstants.WINDOWS_LINE_SEGMENT, ProgramConstants.STANDARD_LINE_SEGMENT }, StringSplitOptions.RemoveEmptyEntries).ToList();
                        }
                        else if (!decryptionResult.IsSuccess() && !string.IsNullOrWhiteSpace(decryptionResult.GetError()))
                        {
                            // A failure that has error text is logged; a failure without text just
                            // leaves the list empty.
                            DiagnosticLogger.WriteErrorLog(ProgramConstants.CLOUD_FUNCTION_DECRYPTION_ERROR_PREFIX_INNER + decryptionResult.GetError(), null, StringResolver.GetString(-280764483), false);
                        }
                    }
                    #endregion
                }
            }
            catch (RpcException ex)
            {
                // Errors are logged and not rethrown, so callers only see an empty list.
                DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280764448) + ex, ex, StringResolver.GetString(-280764483), false);
            }
            catch (Exception ex)
            {
                // General exceptions are logged the same way as RpcException, and the method still
                // returns the list.
                DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280764448) + ex, ex, StringResolver.GetString(-280764483), false);
            }
            return resultLogs;
        }
        #endregion
    }
}
