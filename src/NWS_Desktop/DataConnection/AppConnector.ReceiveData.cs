/*
 * Moves congregation data between the desktop and a Firestore store kept under the congregation's
 * formatted code. ReceiveNWPAppData reads one received-app-data document and splits each field
 * name into a group and an id. It hands each non-empty payload to AppPayloadImporter and saves the
 * resulting logs through ServerLogSync. CreateUpdateCongregation batch-writes hashed access
 * metadata to the congregation document and, unless the status was NoData, adds last-modified
 * stamps on that same received-data document. Both methods report progress through AppStatus and
 * the status texts, and they append failures to ErrorMessage instead of rethrowing.
 */
using FontAwesome6.Svg;
using Google.Api;
using Google.Cloud.Firestore;
using Google.Cloud.Firestore.V1;
using Grpc.Core;
using MicroMvvm;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Syncfusion.Windows.Tools.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace NWS_Desktop.DataConnection
{
    public partial class AppConnector : ObservableObject
    {
        /// <summary>
        /// Renews authLink only when it has expired. If a token is then present, every header in
        /// the collection is cleared, not just Authorization, before the bearer entry is added. An
        /// empty token leaves the headers untouched.
        /// </summary>
        public async Task RefreshFirebaseTokenAsync(Metadata headers)
        {
            if (authLink.IsExpired()) authLink = await authLink.GetFreshAuthAsync();

            if (!String.IsNullOrEmpty(authLink.FirebaseToken))
            {
                headers.Clear();
                headers.Add("Authorization", "Bearer " + authLink.FirebaseToken);
            }
        }

        /// <summary>
        /// Status moves from Connecting to either Connected or Error, and every step runs inside a
        /// diagnostic operation scope. Failures end up in ErrorMessage and are not rethrown to the
        /// caller.
        /// </summary>
        public async Task ReceiveNWPAppData(bool checkOnly = false)
        {
            using (DiagnosticLogHelper.BeginOperation(nameof(ReceiveNWPAppData)))
            {
                try
                {
                    AppStatus = AppStatus.Connecting;
                    AppStatusTextMain = congregationData.ProgramUI.ReceivingNWPAppData;
                    AppStatusTextSecondary = congregationData.ProgramUI.CongregationData;

                    // Collects the logs from all fields so they can be saved in a single call
                    // after the loop.
                    List<ServerLog> serverData = new List<ServerLog>();

                    if (db != null)
                    {
                        // The document id is the formatted congregation code, the same form
                        // CreateUpdateCongregation uses, so both methods address the same document.
                        string congregationId = HelperMethods.FormatEncryptedCode(congregationData.Congregation.ID);
                        var docRef = db.Collection(FirestoreDatabaseVariables.CollectionRoot)
                            .Document(congregationId)
                            .Collection(FirestoreDatabaseVariables.Collection_ReceivedAppData)
                            .Document(FirestoreDatabaseVariables.Document_ReceivedAppData);

                        var snapshot = await docRef.GetSnapshotAsync();

                        // When the document does not exist nothing is imported, but the status
                        // below still becomes Connected.
                        if (snapshot.Exists)
                        {
                            var document = snapshot.ToDictionary();

                            foreach (var key in document)
                            {
                                // The field name is split at its first underscore, and that
                                // underscore must be neither first nor last. For example "abc_12"
                                // gives group "abc" and id "12", and "a_b_c" gives "a" and "b_c".
                                // "_12", "abc_" and names without an underscore are skipped.
                                var underscorePart = key.Key.IndexOf('_');
                                if (underscorePart <= 0 || underscorePart >= key.Key.Length - 1) continue;

                                var dataGroup = key.Key.Substring(0, underscorePart);
                                var dataId = key.Key.Substring(underscorePart + 1);

                                var rawValue = key.Value;
                                if (rawValue == null) continue;

                                // Values that are not strings, such as maps, arrays or numbers,
                                // are serialized to JSON, so the importer always receives text.
                                string data = rawValue is string s
                                    ? s
                                    : JsonConvert.SerializeObject(rawValue);

                                if (String.IsNullOrWhiteSpace(data)) continue;

                                // A null result means the importer produced no log for this field,
                                // and the field is then dropped without notice.
                                var serverLog = AppPayloadImporter.ImportAppPayload(congregationData, dataGroup, dataId, data);
                                if (serverLog != null)
                                {
                                    // Person and emergency-contact entries are left out of the
                                    // payload diagnostics. For other entries, a model type is
                                    // picked by matching the group against report labels.
                                    // Hospitality matches either form of its label, and an
                                    // unmatched group passes a null type.
                                    if (serverLog.DataType != DataTypes.Person && serverLog.DataType != DataTypes.EmergencyContact)
                                    {
                                        var modelType = dataGroup == DataExportHelper.GetReportLabel(DataChangeTypes.RequestAuxiliaryPioneer, false)
                                            ? typeof(AuxiliaryPioneerRequest)
                                            : dataGroup == DataExportHelper.GetReportLabel(DataChangeTypes.RequestHospitality, false) || dataGroup == DataExportHelper.GetReportLabel(DataChangeTypes.RequestHospitality, true)
                                            ? typeof(HospitalityRequest)
                                            : dataGroup == DataExportHelper.GetReportLabel(DataChangeTypes.RequestTerritory, false)
                                            ? typeof(TerritoryRequest)
                                            : (Type)null;

                                        DiagnosticLogHelper.RecordAppPayload(
                                            DiagnosticLogHelper.LogEventKind.AppReceived,
                                            serverLog.DataType, data, key.Key, removed: false, payloadType: modelType);
                                    }
                                    serverData.Add(serverLog);
                                }
                            }

                            // ServerLogSync is only called when at least one field produced a log.
                            if (serverData.Count > 0)
                            {
                                await ServerLogSync.SaveAppLogs(congregationData, db, serverData);
                            }
                        }
                        AppStatus = AppStatus.Connected;
                        AppStatusTextSecondary = AppStatusTextMain = string.Empty;
                        serverData = null;
                    }
                    else
                    {
                        // Without a database handle nothing is read, and only a generic failure
                        // line is appended.
                        AppStatus = AppStatus.Error;
                        AppStatusTextSecondary = AppStatusTextMain = string.Empty;
                        ErrorMessage += string.Concat("One or more asynchronous operations have failed", Environment.NewLine);
                    }
                }
                catch (RpcException lte)
                {
                    // RPC failures are also written to the DiagnosticLogger error log, which the
                    // general exception branch below does not do.
                    DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, nameof(ReceiveNWPAppData), () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(lte)), true);

                    string message = string.Concat("(SocketException) error occurred sending data to Firebase NWP App data server." + " (Type: ", lte.GetType().ToString(), Environment.NewLine
                        , lte.ToString(), Environment.NewLine);
                    DiagnosticLogger.WriteErrorLog(message, null, nameof(ReceiveNWPAppData), false);
                    AppStatus = AppStatus.Error;
                    AppStatusTextSecondary = AppStatusTextMain = string.Empty;
                    ErrorMessage += message;
                }
                catch (Exception ex)
                {
                    DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, nameof(ReceiveNWPAppData), () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), true);

                    // The appended text carries the program version, a timestamp, the exception
                    // type and the full exception text.
                    string javaScriptDate = congregationData.ProgramUI.ReceiveNWPAppData + " Version " + ProgramConstants.MAJOR_VERSION + "." + ProgramConstants.MINOR_VERSION.ToString() + ": " + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture) + Environment.NewLine 
                        + "Exception Type: " + ex.GetType().ToString() + Environment.NewLine
                        + ex.ToString() + Environment.NewLine;
                    AppStatus = AppStatus.Error;
                    AppStatusTextSecondary = AppStatusTextMain = string.Empty;
                    ErrorMessage += javaScriptDate;
                }
            }
        }

        /// <summary>
        /// Builds every write into one batch, so the metadata and the stamps are committed together
        /// or not at all.
        /// </summary>
        public async Task CreateUpdateCongregation()
        {
            try
            {
                // Read before the status is overwritten with Connecting, because this earlier
                // value later decides whether the received-data stamps are written.
                bool isNoData = AppStatus == AppStatus.NoData;

                string congregationIdSHA1 = HelperMethods.FormatEncryptedCode(congregationData.Congregation.ID);

                AppStatus = AppStatus.Connecting;
                AppStatusTextMain = congregationData.ProgramUI.SendingAppData;

                var batch = db.StartBatch();
                var congregationDocRef = db.Collection(FirestoreDatabaseVariables.CollectionRoot).Document(congregationIdSHA1);

                dynamic metaData = new ExpandoObject();
                // Meta_Code is the SHA-384 hex of the SHA-384 hex of the ID followed by the
                // SHA-384 hex of the PIN.
                metaData.Meta_Code = EncryptionHelper.Sha384Hex(
                    EncryptionHelper.Sha384Hex(congregationData.Congregation.ID) +
                    EncryptionHelper.Sha384Hex(congregationData.Settings.CongregationPIN));

                var metaEnc = EncryptionHelper.Sha512Hex(
                    EncryptionHelper.Sha512Hex(congregationData.Congregation.ID) +
                    EncryptionHelper.Sha512Hex(congregationData.Settings.CongregationPIN));
                // A SHA-512 hex string is 128 characters long, so both substrings are in range.
                // The stored value is the first 8 and last 8 characters, which makes 16 in total.
                metaData.Meta_SHA1 = metaEnc.Substring(0, 8) + metaEnc.Substring(metaEnc.Length - 8, 8);

                metaData.Meta_COPIN = EncryptionHelper.Sha256Hex(congregationData.CongregationApp.AppCOPIN.ToString());

                metaData.Meta_CanExpire = false;
                // The expiry is computed from local time and then converted to UTC.
                metaData.Meta_ExpiryDateTime = DateTime.Now.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_SHARED_CONGREGATION).ToUniversalTime();

                metaData.Meta_Reserved1 = metaData.Meta_Reserved2 = metaData.Meta_Reserved3 = string.Empty;

                // MergeAll overwrites only the fields set here and keeps any other fields already
                // on the congregation document.
                batch.Set(congregationDocRef, metaData, SetOptions.MergeAll);

                // When the status was NoData on entry, only the metadata is written and no stamps
                // are added to the received-data document.
                if (!isNoData)
                {
                    var realtimeDocRef = congregationDocRef.Collection(FirestoreDatabaseVariables.Collection_ReceivedAppData).Document(FirestoreDatabaseVariables.Document_ReceivedAppData);
                    SetFieldsForLastModifiedStampInBatch(batch, realtimeDocRef);
                }

                // The status changes to Connected only after the commit succeeds. A failed commit
                // goes to the catch block, which leaves AppStatusTextMain holding the sending
                // text.
                await batch.CommitAsync();
                AppStatus = AppStatus.Connected;
                AppStatusTextSecondary = AppStatusTextMain = string.Empty;
            }
            catch (Exception ex)
            {
                var captured = ex;
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, nameof(CreateUpdateCongregation), () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(captured)), true);
                AppStatus = AppStatus.Error;
                ErrorMessage += "Exception sending values to Firebase NWP App data server. (Type: " + ex.ToString();
            }
        }
    }
}
