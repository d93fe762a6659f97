/*
 * Handles three Firestore operations for the congregation: removing a returned territory
 * assignment, downloading server logs and uploading person data. Every document path starts at the
 * root collection and the congregation ID formatted by FormatEncryptedCode. Writes are grouped in
 * one write batch so that they commit together. The log download and the person upload move
 * AppStatus to Connecting and then to Connected or Error, and they add failures to ErrorMessage
 * instead of throwing. The person upload stores one encoded field per section, records per-section
 * timestamps and an expiry date, commits, and then saves the server logs.
 */
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
using Google.Cloud.Firestore;
using Google.Cloud.Firestore.V1;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Helpers;
using MicroMvvm;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static NWS_Desktop.Helpers.HelperMethods;
using Firestore = Google.Cloud.Firestore;
using Google.Apis.Auth.OAuth2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace NWS_Desktop.DataConnection
{
    /// <summary>
    /// Manages the application connection with the cloud database associated with the logged-in user's account.
    /// </summary>
    public partial class AppConnector : ObservableObject
    {
        /// <summary>
        /// Removes the specified territory assignment sharing state by deleting the corresponding document from
        /// the Firestore database.
        /// </summary>
        /// <remarks>If the specified <paramref name="territoryID"/> is empty, no action is taken.</remarks>
        /// <param name="territoryID">The unique identifier of the territory assignment to unshare. </param>
        /// <param name="remotelyAssignedTerritoryID">The document number used for the assignment documents, when greater than zero.</param>
        public async Task RemoveReturnedTerritoryAssignmentAppData(string territoryID, int remotelyAssignedTerritoryID)
        {
            // A null or whitespace-only ID becomes empty here, so the method returns without
            // touching the database.
            var territoryIDstr = territoryID?.Trim() ?? string.Empty;

            if (territoryIDstr == string.Empty)
                return;

            // With remotelyAssignedTerritoryID 57 both assignment documents are named "57". With 0
            // they use the trimmed territory ID, such as "T12". The shared-data field key always
            // uses the territory ID.
            var dataValue = remotelyAssignedTerritoryID > 0 ? remotelyAssignedTerritoryID.ToString() : territoryIDstr;

            // A batch applies the field removal and both deletes together, or none of them if the
            // commit fails.
            var batch = db.StartBatch();

            // FieldValue.Delete removes only this territory's field from the sharing document.
            // Update requires that document to exist, otherwise the whole commit fails.
            batch.Update(db.Collection(FirestoreDatabaseVariables.CollectionRoot).Document(FormatEncryptedCode(congregationData.Congregation.ID)).Collection(FirestoreDatabaseVariables.Collection_SharedData).Document(AccessRules.GetSharingConstant(DataTypes.TerritoryAssignment)), new Dictionary<string, object>
            {
                { territoryIDstr, FieldValue.Delete }
            });

            batch.Delete(db.Collection(FirestoreDatabaseVariables.CollectionRoot).Document(FormatEncryptedCode(congregationData.Congregation.ID)).Collection(FirestoreDatabaseVariables.Collection_TerritoryAssignments).Document(dataValue));
            batch.Delete(db.Collection(FirestoreDatabaseVariables.CollectionRoot).Document(FormatEncryptedCode(congregationData.Congregation.ID)).Collection(FirestoreDatabaseVariables.Collection_TerritoryAssignmentsCache).Document(dataValue));
            
            // Commit exceptions reach the caller, and AppStatus is not changed on this path.
            await batch.CommitAsync();
        }

        /// <summary>
        /// Returns whatever logs ServerLogSync produced, even when the status it reports is an
        /// error.
        /// </summary>
        public async Task<List<ServerLog>> DownloadAppLogs(AppLogDataGroups selectedGroup)
        {
            AppStatus = AppStatus.Connecting;

            var (connectionStatus, errorMessage, logs) = await ServerLogSync.LoadAppLogs(congregationData, db, selectedGroup);

            switch (connectionStatus)
            {
                case SharingStatusTypes.ConnectionError:
                case SharingStatusTypes.InternetError:
                case SharingStatusTypes.ServerError:
                    // The text is appended, so messages from earlier failures stay in
                    // ErrorMessage.
                    ErrorMessage += string.Concat($"\n'{connectionStatus}'", "\n_________________\n", Environment.NewLine, errorMessage);
                    AppStatus = AppStatus.Error;
                    break;

                // Any status other than the three error kinds counts as connected.
                default:
                    AppStatus = AppStatus.Connected;
                    break;
            }

            return logs;
        }

        /// <summary>
        /// Returns true when there is nothing to send or once all sections and logs are saved.
        /// Returns false after any exception, and nothing is committed when the exception comes
        /// before the batch commit.
        /// </summary>
        public async Task<bool> SendPersonAppData(Dictionary<PersonInfoCategory, List<Person>> personData, List<ServerLog> serverLogs)
        {
            using var operation = DiagnosticLogHelper.BeginOperation("Data.SendPersonDataSeparately");

            try
            {
                var jsonSettings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    DefaultValueHandling = DefaultValueHandling.Include
                };

                // Empty input returns before AppStatus changes or any send flags are reset.
                if (personData is null || personData.Count == 0)
                    return true;

                AppStatus = AppStatus.Connecting;

                // Maps each section title to the UTC time it was written, and is later merged into
                // the timestamps document.
                var cachedAt = new Dictionary<string, long>();

                var congregationDocRef = db.Collection(FirestoreDatabaseVariables.CollectionRoot)
                                           .Document(FormatEncryptedCode(congregationData.Congregation.ID));

                var syncCollection = congregationDocRef.Collection(FirestoreDatabaseVariables.Collection_SharedData);

                var cacheDocRef = syncCollection.Document(FirestoreDatabaseVariables.Document_DataTimestamps);

                var batch = db.StartBatch();

                foreach (var tab in personData)
                {
                    var personList = tab.Value;
                    
                    // A null list throws, and the catch turns it into a false result before
                    // anything is committed.
                    if (personList == null)
                        throw new ArgumentNullException($"{tab.Key}");
                    
                    // This check does not depend on the section, so an unauthorized user fails on
                    // the first section.
                    if (!congregationData.UserAccess.IsCongregationAdministrator && !AccessRules.CanEditDataType(congregationData, DataTypes.Person))
                        throw new UnauthorizedAccessException($"{DataTypes.Person}");

                    var docRef = AccessRules.GetPersonSectionName(tab.Key);

                    if (string.IsNullOrWhiteSpace(docRef))
                        throw new InvalidOperationException($"{tab.Key}");

                    var docRecord = syncCollection.Document(docRef);

                    // An empty section deletes its document but still records a timestamp, so the
                    // removal is marked as a change.
                    if (personList.Count == 0)
                    {
                        batch.Delete(docRecord);
                        DiagnosticLogHelper.RecordAppPayload(DiagnosticLogHelper.LogEventKind.AppSendPrepared, DataTypes.Person, "(deleted)", docRef, true, null);
                        cachedAt[DataExportHelper.GetSectionTitle(tab.Key)] = HelperMethods.GetTimestampUtcNow;
                        continue;
                    }

                    // Only share personal info...
                    var minimalPersonList = DataExportHelper.SerializeNonNullItems(personList, jsonSettings, DataExportHelper.GetFieldNames(tab.Key));

                    // A non-empty list that serializes to nothing is treated as an error for the
                    // whole send.
                    if (minimalPersonList is null || minimalPersonList.Count == 0)
                        throw new InvalidOperationException($"{tab.Key}");

                    // Link privileged family members to their non-privileged family heads so shared data shows the correct link...
                    if (tab.Key == PersonInfoCategory.ContactInformation) 
                    {
                        // The same index i is used for personList and minimalPersonList, so the
                        // address override lands on that person's serialized entry.
                        for (int i = 0; i < personList.Count; i++)
                        {
                            var originalPerson = personList[i];

                            if (originalPerson.LinkAddressToFamily && !originalPerson.FamilyHead)
                            {
                                if (originalPerson.FamilyID > 0)
                                {
                                    var familyHead = congregationData.GetFamilyHead(originalPerson);

                                    // The family address is copied in only when the head exists,
                                    // has no privilege, is not a CLM student and is not already in
                                    // this section. In that case the member's Address property
                                    // takes the value of GetPersonAddress.
                                    if (familyHead != null && familyHead.Privilege == Privilege.No && familyHead.CLMStudent == false && !personList.Contains(familyHead)) 
                                    {
                                        // Add the linked family address to the minimal person data so that the
                                        // privileged family member shows the correct address in shared data...
                                        var addressPropName = DataExportHelper.GetJsonPropertyName(typeof(Person).GetProperty(nameof(Person.Address)));
                                        ((IDictionary<string, object>)minimalPersonList[i])[addressPropName] = congregationData.GetPersonAddress(originalPerson);
                                    }
                                }
                            }
                        }
                    }

                    var jsonString = JsonConvert.SerializeObject(minimalPersonList, Formatting.Indented);

                    // Compress and encrypt person info on a background thread...
                    var compressedEncryptedValue = await Task.Run(() => EncryptionHelper.CompressEncryptAppData(jsonString, congregationData.AppCongregationDataKey)).ConfigureAwait(false);

                    // Set replaces the whole section document with a single field named after
                    // Person that holds the encoded JSON.
                    batch.Set(docRecord, new Dictionary<string, object>
                    {
                        { nameof(Person), compressedEncryptedValue }
                    });

                    var cacheDocName = DataExportHelper.GetSectionTitle(tab.Key);
                    cachedAt[cacheDocName] = HelperMethods.GetTimestampUtcNow;

                    docRecord = null; // Clear var...
                }

                // Every loop pass that finishes adds an entry, so after a non-empty input this
                // block is always entered.
                if (cachedAt.Count > 0) 
                {
                    // MergeAll updates only the sent sections' timestamps and leaves the other
                    // sections' fields as they are.
                    batch.Set(cacheDocRef, cachedAt, SetOptions.MergeAll);

                    SetFieldsForLastModifiedStampInBatch(batch, cacheDocRef);

                    // The expiry is local now plus DATA_EXPIRY_DAYS_SHARED_CONGREGATION days,
                    // converted to UTC, and it is merged into the congregation document without
                    // replacing its other fields.
                    var expiryTimestampUtc = DateTime.Now.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_SHARED_CONGREGATION).ToUniversalTime();

                    batch.Set(congregationDocRef, new Dictionary<string, object>
                    {
                        { FirestoreDatabaseVariables.Field_ExpiryDate, expiryTimestampUtc }
                    }, SetOptions.MergeAll);

                    // Deletes, section writes, timestamps and expiry are applied together in this
                    // one commit.
                    await batch.CommitAsync();

                    DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.AppSendAcknowledged, "Person batch commit completed", () => new SharedValue<string>(DataTypes.Person.ToString()));

                    // Logs are saved only after the data commit. If this call throws, the method
                    // returns false even though the person data is already stored.
                    await ServerLogSync.SaveAppLogs(congregationData, db, serverLogs);
                }

                // Send flags are cleared only after every step above has succeeded.
                congregationData.ResetSendToAppFlags(DataTypes.Person, false, false);
                AppStatus = AppStatus.Connected;

                return true;
            }
            catch (Exception e)
            {
                // The captured exception details go to the diagnostic log before the UI state is
                // updated.
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Person batch send failed", () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(e)));

                AppStatus = AppStatus.Error;
                // Both status text lines are cleared so that no stale progress text remains beside
                // the error.
                AppStatusTextMain = AppStatusTextSecondary = string.Empty;

                ErrorMessage += $"\nPerson data:{Environment.NewLine}{e.ToString()}";

                return false;
            }
        }
    }
}
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
