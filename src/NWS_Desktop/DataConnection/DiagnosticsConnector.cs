/*
 * Connects the desktop program to a Firestore back end for diagnostics, a check of congregation
 * IDs and a shared directory of helpers. The constructor starts two background tasks: one fills in
 * the country and IP settings, the other sets the `internetDateTime` field from an HTTP Date
 * header. `CreateDiagnosticsConnectionAsync` must run before the other calls. It trades an
 * encrypted key string for a custom token, signs in, and stores both the `FirestoreDb` and the
 * `authLink` that the later calls depend on. Most failures are caught and become null, false, an
 * empty result or a log string rather than exceptions. `CheckCongregationIDAsync` instead rethrows
 * every failure wrapped with log details.
 */
using Firebase.Auth;
using Flurl.Http;
using Google.Apis.Auth;
using Google.Cloud.Firestore;
using Google.Cloud.Firestore.V1;
using Grpc.Core;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using RegionInfo = System.Globalization.RegionInfo;
using Task = System.Threading.Tasks.Task;

namespace NWS_Desktop.DataConnection
{
    public class DiagnosticsConnector
    {
        /// <summary>
        /// Shared view model: this class reads config and settings from it and writes the report
        /// and the detected geo data back into it.
        /// </summary>
        readonly CongregationDataViewModel nwsDataObject;
        /// <summary>
        /// Stays null until a connection attempt succeeds; `SendDiagnostics` and `GetHelpPersons`
        /// check for null, but the help-person send and remove calls use it directly.
        /// </summary>
        private FirestoreDb db;
        private static readonly JsonSerializerSettings jss = new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore };
        /// <summary>
        /// Set by `CreateFirestoreConnection` and replaced with a fresh link both by the gRPC
        /// interceptor and by `CheckCongregationIDAsync` when the token has expired.
        /// </summary>
        private FirebaseAuthLink authLink;
        /// <summary>
        /// Defaults to `DateTime.MinValue` (year 1) until `PopulateInternetDate` finishes, which
        /// makes `SendDiagnostics` skip its write.
        /// </summary>
        private DateTime internetDateTime;
        public DiagnosticsConnector(CongregationDataViewModel nwsDataObject) {
            this.nwsDataObject = nwsDataObject;
            // Fire-and-forget: nothing awaits these tasks, so callers may read the settings or the
            // date before the tasks have written them.
            _ = Task.Run(PopulateGeoCheck);
            _ = Task.Run(PopulateInternetDate);
        }

        public async Task CreateDiagnosticsConnectionAsync() {
            try {
                // The GUID and diagnostics code are joined with the token delimiter, encrypted
                // with the diagnostics token code plus request-token associated data, and then
                // posted to the auth function.
                string authKeysString = nwsDataObject.Settings.GUID + ProgramConstants.TOKEN_DELIMITER + nwsDataObject.Config.DIAG_CODE;
                string enc = EncryptionHelper.EncryptV2Argon2idGcm(authKeysString, nwsDataObject.Config.DIAG_TOKEN_CODE, EncryptionHelper.AadRequestToken);
                AuthResponse response = await QueryAuth(enc);
                // `QueryAuth` returns an empty response on failure, so a blank token leaves `db`
                // unchanged and no connection is made.
                if (!string.IsNullOrWhiteSpace(response.token)) {
                    db = CreateFirestoreConnection(response.token);
                }
            } catch (Grpc.Core.RpcException) {

            } catch (Exception) {

            }
        }

        private FirestoreDb CreateFirestoreConnection(string authToken) {
            try {
                FirebaseAuthProvider provider = new FirebaseAuthProvider(new FirebaseConfig(nwsDataObject.Config.FIREBASE_JWS_DIAGNOSTICS_WEB_API));
                // `.Result` blocks the calling thread until sign-in completes. A failure here
                // surfaces as an exception that the catch blocks turn into a null database.
                authLink = provider.SignInWithCustomTokenAsync(authToken).Result;

                // Runs before each gRPC call. It refreshes an expired link and replaces all
                // request metadata with a Firebase authorization header carrying the current
                // token.
                CallCredentials credential = CallCredentials.FromInterceptor(async (ctx, md) =>
                {
                    if (authLink.IsExpired()) {
                        authLink = await authLink.GetFreshAuthAsync();
                    }
                    if (!string.IsNullOrEmpty(authLink.FirebaseToken)) {
                        md.Clear();
                        md.Add("authorization", "Firebase " + authLink.FirebaseToken);
                    }
                });

                // Combines TLS channel security with the per-call token credentials above.
                ChannelCredentials creds = ChannelCredentials.Create(new SslCredentials(), credential);

                return FirestoreDb.Create(nwsDataObject.Config.FIREBASE_JWS_DIAGNOSTICS_NAME, new FirestoreClientBuilder {
                    ChannelCredentials = creds
                }.Build());
            } catch (Grpc.Core.RpcException) {
                return null;
            } catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// Posts the encrypted key string in a single JSON property and reads the token out of the
        /// JSON reply. Any failure yields an empty `AuthResponse`, so the caller sees a blank token
        /// instead of an exception.
        /// </summary>
        private async Task<AuthResponse> QueryAuth(string authKeysString) {
            try {
                string url = nwsDataObject.Config.FIREBASE_JWS_DIAGNOSTICS_AUTH_FUNCTION;
                return await url
                    .WithHeader("Accept", "application/json")
                    .PostJsonAsync(new { AO4CF3942DF1ED1A2B84508401E4455C3A97FBA8A71AC556F10E9BC30E5B7A3 = authKeysString })
                    .ReceiveJson<AuthResponse>();
            } catch (Grpc.Core.RpcException) {
                return new AuthResponse();
            } catch (Exception) {
                return new AuthResponse();
            }
        }

        private async Task PopulateGeoCheck() {
            try {
                // The OS region is recorded first, so `CountryWindows` is still set when the
                // network lookup below fails.
                RegionInfo reg = RegionInfo.CurrentRegion;
                nwsDataObject.Settings.CountryWindows = reg.EnglishName;

                string url = "https://get.geojs.io/v1/ip/geo.json";
                var json = await new WebClient() { Encoding = Encoding.UTF8 }.DownloadStringTaskAsync(url);
                // Parsed as a dynamic JSON object. If the `country` or `ip` key is missing, or the
                // download fails, the exception is swallowed and the internet fields keep their
                // earlier values.
                dynamic dobj = JsonConvert.DeserializeObject(json);

                nwsDataObject.Settings.CountryInternet = (string)dobj["country"]; ;
                nwsDataObject.Settings.MyIPAddress = (string)dobj["ip"];

            } catch (Exception) {

            }
        }

        private async Task PopulateInternetDate() {
            try {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create("https://google.com");
                HttpWebResponse response = (HttpWebResponse)await Task.Factory.FromAsync(req.BeginGetResponse, req.EndGetResponse, null);
                // The Date header uses the RFC 1123 GMT form, for example "Sun, 10 Mar 2024
                // 14:05:00 GMT". With `AssumeUniversal` the parsed value is converted to local
                // time, which is why later code calls `ToUniversalTime`.
                internetDateTime = System.DateTime.ParseExact(response.Headers["date"],
                    "ddd, dd MMM yyyy HH:mm:ss 'GMT'", CultureInfo.InvariantCulture.DateTimeFormat,
                    DateTimeStyles.AssumeUniversal);

            } catch (Exception) {
                // A fallback host is tried if the first request or parse fails. If that also
                // fails, the local UTC clock is used, so the field always ends up with a value
                // once this task completes.
                try {
                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create("https://example.com");
                    HttpWebResponse response = (HttpWebResponse)await Task.Factory.FromAsync(req.BeginGetResponse, req.EndGetResponse, null);
                    internetDateTime = System.DateTime.ParseExact(response.Headers["date"],
                        "ddd, dd MMM yyyy HH:mm:ss 'GMT'", CultureInfo.InvariantCulture.DateTimeFormat,
                        DateTimeStyles.AssumeUniversal);
                } catch (Exception) {
                    internetDateTime = System.DateTime.UtcNow;
                }
            }
        }

        public async Task<bool> CheckCongregationIDAsync(string congregationID) {
            string logData = "";
            try {
                // `logData` builds up the URL, the ID and the status code, so the wrapped
                // exception messages below can show what was attempted.
                string functionURL = nwsDataObject.Config.FIREBASE_JWS_CHECK_ID_FUNCTION + "/Congregation_Id";

                // Output data obj to logs
                logData = functionURL + " - " + congregationID;

                // Requires a completed `CreateDiagnosticsConnectionAsync`. This exception is
                // itself caught below and wrapped, like every other failure.
                if (authLink == null || string.IsNullOrWhiteSpace(authLink.FirebaseToken)) {
                    throw new InvalidOperationException("Authorization failed. Please restart the application and try again Error 2413.");
                }

                // Refreshes the token before the bearer header is built, because this HTTP call
                // does not pass through the gRPC interceptor.
                if (authLink.IsExpired()) {
                    authLink = await authLink.GetFreshAuthAsync();
                }

                var response = await functionURL
                    .WithHeader("Accept", "application/json")
                    .WithOAuthBearerToken(authLink.FirebaseToken)
                    .PostJsonAsync(new { id = congregationID });

                HttpStatusCode statusCode = (HttpStatusCode)response.StatusCode;
                logData += " (" + statusCode.ToString() + ")";

                CheckCongregationIDResponse checkResponse = await response.GetJsonAsync<CheckCongregationIDResponse>();

                // The reply counts as valid only if both `result` and `errorStatusCode` are
                // present. A reply with a result but no status code is still treated as a failure.
                if (checkResponse == null || checkResponse.result == null || checkResponse.errorStatusCode == null) {
                    throw new InvalidOperationException("Authorization failed. Please restart the application and try again " + checkResponse?.errorMessage);
                }

                return (bool)checkResponse.result;
            } catch (FlurlHttpException fe) {
                logData += (fe?.Call?.Response?.StatusCode.ToString() ?? "NULL");
                throw new InvalidOperationException(nwsDataObject.ProgramUI.PleaseTryAgain + Environment.NewLine + Environment.NewLine +
                nwsDataObject.ProgramUI.ErrorDetails + ": " + logData + Environment.NewLine + fe?.GetType().Name + ": " + fe?.Message, fe);
            } catch (Exception e) {
                throw new InvalidOperationException(nwsDataObject.ProgramUI.PleaseTryAgain + Environment.NewLine + Environment.NewLine +
                nwsDataObject.ProgramUI.ErrorDetails + ": " + logData + Environment.NewLine + e?.GetType().Name + ": " + e?.Message, e);
            }
        }

        public async Task<bool> SendDiagnostics() {
            try {
                // The date window guards against an unset date (year 1) or an implausible clock.
                // When the window fails, nothing is written and the method still returns true;
                // only an exception gives false.
                if (db != null
                    && internetDateTime.Year > 2023
                    && internetDateTime.Year < 2050) {

                    // Example: with an internet date of 10 Mar 2024, the congregation expiry is 10
                    // Sep 2024 in UTC.
                    nwsDataObject.DiagnosticsReport.expiryDate = internetDateTime.AddMonths(6).ToUniversalTime();
                    nwsDataObject.DiagnosticsReport.Country = nwsDataObject.GetCongregationCountryEnglish;
                    nwsDataObject.DiagnosticsReport.ProgramStatus = Enum.GetName(typeof(ProgramStatusTypes), nwsDataObject.RegistrationProcessor.ProgramStatus);
                    nwsDataObject.DiagnosticsReport.ProgramLanguage = nwsDataObject.ProgramLanguage.EnglishName;
                    nwsDataObject.DiagnosticsReport.ProgramVersion = ProgramConstants.MAJOR_VERSION;
                    nwsDataObject.DiagnosticsReport.ProgramBuild = ProgramConstants.MINOR_VERSION;
                    nwsDataObject.DiagnosticsReport.LFMRegistration = nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.LFM_1_0 ||
                        nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.LFM_1_0_TRIAL ||
                        nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.LFM_1_0_SUBSCRIPTION_TRIAL;

                    nwsDataObject.DiagnosticsReport.CongregationID = nwsDataObject.Congregation.ID;
                    nwsDataObject.DiagnosticsReport.CongregationLanguage = nwsDataObject.CongregationLanguage.EnglishName;
                    nwsDataObject.DiagnosticsReport.CountryCode = nwsDataObject.Congregation.CountryCode;

                    nwsDataObject.DiagnosticsReport.SharingEnabled = nwsDataObject.Congregation.CongregationSharingEnabled;
                    if (nwsDataObject.Congregation.CongregationSharingEnabled) {
                        // Maps the configured sharing server ID to its name. If no region matches,
                        // the field is null.
                        nwsDataObject.DiagnosticsReport.SharingRegion = nwsDataObject.SharingRegions.FirstOrDefault(a => a.ID == nwsDataObject.Settings.SharingServerRegion)?.ServerName;
                    }
                    nwsDataObject.DiagnosticsReport.NWSMobileEnabled = nwsDataObject.Congregation.EnableNWSMobile;
                    nwsDataObject.DiagnosticsReport.NWSMobileEnforcePIN = nwsDataObject.Congregation.EnforceNWSMobilePINLock;

                    nwsDataObject.DiagnosticsReport.AppEnabled = nwsDataObject.CongregationApp.AppEnabled;
                    if (nwsDataObject.CongregationApp.AppEnabled) {
                        nwsDataObject.DiagnosticsReport.AllowAppSubmitReport = nwsDataObject.CongregationApp.AppAllowSubmitReport;
                        nwsDataObject.DiagnosticsReport.AppShowAllowDataProcessingMessage = nwsDataObject.CongregationApp.AppShowAllowDataProcessingMessage;
                        nwsDataObject.DiagnosticsReport.AppShowPublishers = nwsDataObject.CongregationApp.AppShowPublisherInformation;
                        nwsDataObject.DiagnosticsReport.AppShowMyFieldServiceHistory = nwsDataObject.CongregationApp.AppShowMyFieldServiceHistory;
                        nwsDataObject.DiagnosticsReport.AppAllowAwayPeriods = nwsDataObject.CongregationApp.AppAllowAwayPeriods;
                        nwsDataObject.DiagnosticsReport.AppShowTerritories = nwsDataObject.CongregationApp.AppShowTerritories;
                        nwsDataObject.DiagnosticsReport.SendFieldServiceAssignments = nwsDataObject.CongregationApp.SendFieldServiceAssignments;
                        nwsDataObject.DiagnosticsReport.AppShowCLMTimingOnSchedule = nwsDataObject.CongregationApp.AppShowCLMTimingOnSchedule;
                        nwsDataObject.DiagnosticsReport.AppShowContactDetailsOnCLM = nwsDataObject.CongregationApp.AppShowContactDetailsOnCLM;
                    }
                    nwsDataObject.DiagnosticsReport.PSSharingEnabled = nwsDataObject.CongregationSchedule.PublicSpeakerSharingEnabled;
                    nwsDataObject.DiagnosticsReport.PasswordProtected = nwsDataObject.Settings.PasswordProtectProgram;

                    // These flags are only ever set to true here. Once true, a report is never
                    // switched back to false by this method.
                    if (nwsDataObject.Congregation.ImportedFromKHS) {
                        nwsDataObject.DiagnosticsReport.ImportedFromKHS = true;
                    }
                    if (nwsDataObject.Congregation.ImportedFromCLMExplorer) {
                        nwsDataObject.DiagnosticsReport.ImportedFromCLMExplorer = true;
                    }
                    if (nwsDataObject.Congregation.ImportedFromTSWin) {
                        nwsDataObject.DiagnosticsReport.ImportedFromTSWin = true;
                    }
                    if (nwsDataObject.Congregation.ImportedFromHourglass) {
                        nwsDataObject.DiagnosticsReport.ImportedFromHourglass = true;
                    }

                    if (nwsDataObject.Congregation.ImportedDate != null) {
                        nwsDataObject.DiagnosticsReport.ImportedDate = DateTime.SpecifyKind((DateTime)nwsDataObject.Congregation.ImportedDate, DateTimeKind.Utc);
                    }

                    (nwsDataObject.DiagnosticsReport.Manufacturer, nwsDataObject.DiagnosticsReport.Model) = HelperMethods.GetMachineManufacturerModel();

                    // All writes go into one batch, so the congregation expiry, the settings
                    // report and any feedback are committed together or not at all.
                    WriteBatch bw = db.StartBatch();
                    DocumentReference congRef = db.Collection("QAV2H7B302F3DCE473433FA66D2479CB").Document(nwsDataObject.Congregation.ID);
                    bw.Set(congRef, new Dictionary<string, object>
                    {
                        { "BD27023B3BEFD18AAC3C814BE49D2B", nwsDataObject.DiagnosticsReport.expiryDate }
                    }, SetOptions.MergeAll);

                    // The subcollection name is the month of the internet date, for example
                    // "2024-03". The document is keyed by install GUID, so each install merges
                    // into one document per month.
                    DocumentReference settingsRef = db.Collection("J244C63C71CC7831A1B32E0ED5A099B0C48F4B6F56C1B067").Document("CFA5DF269815EACA53499B8B356D3B5E4E948AFAABC197857520A19A8BD4C6").Collection(internetDateTime.ToString("yyyy-MM", CultureInfo.InvariantCulture)).Document(nwsDataObject.Settings.GUID);
                    // Serializing while ignoring default values and then rebuilding as an
                    // `ExpandoObject` leaves unset properties out of the map. With `MergeAll`, the
                    // stored fields for those properties are left untouched.
                    var myString = JsonConvert.SerializeObject(nwsDataObject.DiagnosticsReport, jss);
                    dynamic dd = JsonConvert.DeserializeObject<ExpandoObject>(myString);
                    bw.Set(settingsRef, dd, SetOptions.MergeAll);

                    if (!string.IsNullOrWhiteSpace(nwsDataObject.FeedbackPositiveText)) {
                        dynamic feedback = new ExpandoObject();
                        feedback.expiryDate = internetDateTime.AddMonths(4).ToUniversalTime();
                        feedback.FirstName = nwsDataObject.Settings.FirstName;
                        feedback.Country = nwsDataObject.GetCongregationCountryEnglish;
                        feedback.Region = nwsDataObject.FeedbackRegion;
                        feedback.Positive = nwsDataObject.FeedbackPositiveText;
                        feedback.Message = nwsDataObject.FeedbackAgreeWebsite;
                        feedback.CreatedOn = internetDateTime.ToUniversalTime();

                        DocumentReference userFeedback = db.Collection("B41EC4F269140BEBECCE04DC607D87B236F924CE5B67250C").Document("D3A45607A07198C58055B2EFCE1B7B").Collection(internetDateTime.ToString("yyyy-MM", CultureInfo.InvariantCulture)).Document();
                        bw.Set(userFeedback, feedback, SetOptions.MergeAll);
                    }

                    await bw.CommitAsync();
                }
                return true;
            } catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Returns an empty string on success or an error text on failure, including a
        /// null-reference failure when `db` is still null.
        /// </summary>
        public async Task<string> SendMyHelpPersonData(HelpPerson helpPerson) {
            try {
                WriteBatch bw = db.StartBatch();
                DocumentReference docRef = db.Collection("E44E88FB688E09A4344CB44DA8633A799C6F0FB5D48C228C").Document(helpPerson.ID);
                dynamic newHelpDoc = new ExpandoObject();
                newHelpDoc.lookupCountryCode = helpPerson.CountryCode;
                newHelpDoc.lookupRegionCode = helpPerson.RegionCode;
                List<string> dataHelpOffered = new List<string>();
                // Only topics with an offer level other than `Not_Helped` are indexed, as their
                // enum integers in text form. For example, topics 3 and 7 give ["3","7"], and
                // these are what `GetHelpPersons` matches against.
                foreach (KeyValuePair<HelpTopics, HelpOfferLevel> helpOffered in helpPerson.HelpOffered.Where(a => a.Value != HelpOfferLevel.Not_Helped)) {
                    dataHelpOffered.Add(((int)helpOffered.Key).ToString());
                }
                newHelpDoc.languageCodes = dataHelpOffered;
                // The full record is encrypted with a key made from the person ID and the config
                // code, with "H" as associated data. `GetHelpPersons` decrypts it using the
                // document ID, which works because the document is stored under the same ID.
                newHelpDoc.data = EncryptionHelper.EncryptV2Argon2idGcm(JsonConvert.SerializeObject(helpPerson, jss), helpPerson.ID + nwsDataObject.Config.HP_CODE, "H");
                newHelpDoc.expiryDate = helpPerson.ExpiryDate.ToUniversalTime();
                bw.Set(docRef, newHelpDoc, SetOptions.MergeAll);
                await bw.CommitAsync();
                return string.Empty;
            } catch (Exception ex) {
                return "SendMyHelpPersonData: " + ex.ToString();
            }
        }

        /// <summary>
        /// Deletes the document stored under the person's ID and returns an empty string, or the
        /// exception text on failure.
        /// </summary>
        public async Task<string> RemoveMyHelpPersonData(HelpPerson helpPerson) {
            try {
                await db.Collection("E44E88FB688E09A4344CB44DA8633A799C6F0FB5D48C228C").Document(helpPerson.ID).DeleteAsync();
                return string.Empty;
            } catch (Exception ex) {
                return "RemoveMyHelpPersonData: " + ex.ToString();
            }
        }

        public async Task<(List<HelpPerson> data, string log)> GetHelpPersons(string countryCode, string regionCode, string helpType, string languageCode) {
            List<HelpPerson> getPersons = new List<HelpPerson>();
            try {
                // When there is no connection yet, this method only attempts to connect and
                // returns an empty list. The caller must call again to get results.
                if (db != null) {
                    var docRef = db.Collection("E44E88FB688E09A4344CB44DA8633A799C6F0FB5D48C228C")
                        .WhereEqualTo("lookupCountryCode", countryCode)
                        .WhereEqualTo("lookupRegionCode", regionCode)
                        .WhereArrayContains("languageCodes", helpType);
                    QuerySnapshot querySnapshot = await docRef.GetSnapshotAsync();
                    foreach (DocumentSnapshot document in querySnapshot.Documents) {
                        Dictionary<string, object> docData = document.ToDictionary();
                        foreach (KeyValuePair<string, object> kv in docData) {
                            if (kv.Key == "data") {
                                // Only the encrypted `data` field is used. Records that fail to
                                // decrypt are skipped silently instead of stopping the loop.
                                EncryptionHelper.CryptoResult des = EncryptionHelper.DecryptArgon2idAES256_Auto(kv.Value.ToString(), document.Id + nwsDataObject.Config.HP_CODE, "H");
                                if (des.IsSuccess()) {
                                    getPersons.Add(JsonConvert.DeserializeObject<HelpPerson>(des.Value));
                                }
                            }
                        }
                    }
                } else {
                    await CreateDiagnosticsConnectionAsync();
                }
                return (getPersons, "");
            } catch (Exception ex) {
                // On failure, any persons already decoded are still returned alongside the error
                // text.
                return (getPersons, "GetHelpPersons: " + ex.ToString());
            }
        }
    }
}
