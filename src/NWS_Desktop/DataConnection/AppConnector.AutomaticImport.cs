/*
 * Imports app data from Firestore and maintains Firestore documents for the congregation. A staged
 * import pulls reservations, territory addresses, territory assignments, maintenance tasks and
 * devices through AppDataImporter, each gated by app settings and the user's edit access. Progress
 * and failures are published through AppStatus, AppStatusTextMain, AppStatusTextSecondary and
 * ErrorMessage. The other members delete one device document, prune outdated address and apartment
 * fields from per-territory documents by comparing timestamps with local records, and merge
 * decrypted report entries stored in a document with new entries.
 */
using Google.Cloud.Firestore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows;

// ReSharper disable once CheckNamespace
namespace NWS_Desktop.DataConnection {
    public partial class AppConnector : MicroMvvm.ObservableObject {
        /// <summary>
        /// Runs the import stages in a fixed order against the shared db connection. Each stage's
        /// result overwrites both status and ErrorMessage, so a later successful stage replaces the
        /// message of an earlier one.
        /// </summary>
        public async Task AutomaticallyImportAppData(bool skipNWPImportEventReset = false, bool skipDevices = false) {
            // Paired with the EndSourceChange in the finally block under the same condition, so
            // the change scope is closed even when a stage throws.
            if (!skipNWPImportEventReset) congregationData.BeginSourceChange(SharingDataChangeSource.NWPAppAutomaticImport);
            try {
                AppStatus = AppStatus.Connecting;
                // A local status that starts as Connected gates every later stage, so the first
                // stage returning Error stops all remaining stages.
                AppStatus status = AppStatus.Connected;

                // Every stage but the device stage also needs skipNWPImportEventReset to be false,
                // so passing true leaves only the device import able to run.
                if (!skipNWPImportEventReset && status == AppStatus.Connected && congregationData.CongregationApp.AppShowPublicWitnessing && congregationData.CongregationApp.AppAllowReservations &&
                    congregationData.UserAccess.ScheduleFieldServiceAccess == ViewAccessTypes.Edit) {
                    AppStatusTextMain = congregationData.ProgramUI.AutomaticallyImportingNWPAppData;
                    AppStatusTextSecondary = congregationData.ProgramUI.PublicWitnessingReservations;
                    (status, ErrorMessage) = await global::AppDataImporter.ImportReservationsAsync(congregationData, db);
                }

                if (!skipNWPImportEventReset && status == AppStatus.Connected && congregationData.CongregationApp.AppShowTerritories && congregationData.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit) {
                    AppStatusTextMain = congregationData.ProgramUI.AutomaticallyImportingNWPAppData;
                    AppStatusTextSecondary = congregationData.ProgramUI.TerritoryAddresses;
                    (status, ErrorMessage) = await global::AppDataImporter.ImportTerritoriesAsync(congregationData, db);
                }

                // The condition matches the territory address stage, so assignments are imported
                // only when the address import left status as Connected.
                if (!skipNWPImportEventReset && status == AppStatus.Connected && congregationData.CongregationApp.AppShowTerritories && congregationData.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit) {
                    AppStatusTextMain = congregationData.ProgramUI.AutomaticallyImportingNWPAppData;
                    AppStatusTextSecondary = congregationData.ProgramUI.TerritoryAssignments;
                    (status, ErrorMessage) = await global::AppDataImporter.ImportTerritoryAssignmentsAsync(congregationData, db);
                }

                if (!skipNWPImportEventReset && status == AppStatus.Connected && congregationData.UserAccess.ScheduleMaintenanceAccess == ViewAccessTypes.Edit) {
                    AppStatusTextMain = congregationData.ProgramUI.AutomaticallyImportingNWPAppData;
                    AppStatusTextSecondary = congregationData.ProgramUI.MaintenanceTasks;
                    (status, ErrorMessage) = await global::AppDataImporter.ImportMaintenanceTasksAsync(congregationData, db);
                }

                if (status == AppStatus.Connected && !skipDevices) {
                    AppStatusTextMain = congregationData.ProgramUI.AutomaticallyImportingNWPAppData;
                    AppStatusTextSecondary = congregationData.ProgramUI.Devices;
                    (status, ErrorMessage) = await global::AppDataImporter.ImportDevicesAsync(congregationData, db, skipNWPImportEventReset);
                    // Counts only app persons that have both a positive LegacyPersonID and a
                    // positive ID.
                    congregationData.DiagnosticsReport.ConnectedAppPersons = congregationData.PersonsListApp.Count(a => a.LegacyPersonID > 0 && a.ID > 0);
                    congregationData.DiagnosticsReport.DevicesCount = congregationData.Devices.Count();
                }

                // Only Error is kept; any other status returned by a stage is shown as Connected.
                if (status == AppStatus.Error) AppStatus = AppStatus.Error;
                else AppStatus = AppStatus.Connected;
            } finally {
                if (!skipNWPImportEventReset) congregationData.EndSourceChange(SharingDataChangeSource.NWPAppAutomaticImport);
            }

            // Runs after the finally block, so it is reached only when no stage threw.
            congregationData.RefreshOnUiThread();
        }

        public async Task RemoveDevice(string deviceID) {
            AppStatus = AppStatus.Connecting;
            string? logMessage = null;
            try {
                // The device document sits under the root collection, in the congregation document
                // named by the formatted congregation ID, then in the devices collection.
                DocumentReference deviceAppDoc = db.Collection(FirestoreDatabaseVariables.CollectionRoot).Document(HelperMethods.FormatEncryptedCode(congregationData.Congregation.ID)).Collection(FirestoreDatabaseVariables.Collection_Devices).Document(deviceID);
                await deviceAppDoc.DeleteAsync();
                AppStatus = AppStatus.Connected;
                logMessage = "Deleted Device: " + deviceID;
            } catch (Exception ex) {
                AppStatus = AppStatus.Error;
                // Appends to ErrorMessage instead of replacing it, so earlier messages stay in it.
                ErrorMessage += "Error deleting device: " + deviceID + "<Error><![CDATA[" + Environment.NewLine + ex;
                logMessage = "Error deleting device: " + deviceID + Environment.NewLine + ex;
            } finally {
                if (logMessage != null) {
                    // Both branches set logMessage, because the catch takes every exception. It is
                    // copied to a local before the lambda captures it.
                    var logMessageLocal = logMessage;
                    // The log write is started and not awaited, so the method can return before
                    // the entry is written.
                    _ = Task.Run(() => {
                        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.OperationCompleted, nameof(RemoveDevice), logMessageLocal);
                    });
                }
            }
        }

        /// <summary>
        /// For each listed territory, builds a set of FieldValue.Delete updates for its document,
        /// then either deletes the whole document or applies the updates. Territories whose
        /// document does not exist are skipped.
        /// </summary>
        public async Task DeleteTerritoryAddressesApp(IReadOnlyCollection<int> territoryIds, CollectionReference colRefTerritoryAddresses, IReadOnlyCollection<int> territoryIdsToRemove) {
            foreach (var territoryId in territoryIds) {
                DocumentReference deviceAppDoc = colRefTerritoryAddresses.Document(territoryId.ToString());
                DocumentSnapshot territoryDoc = await deviceAppDoc.GetSnapshotAsync().ConfigureAwait(false);
                if (!territoryDoc.Exists) continue;
                Dictionary<string, object> territoryDocData = territoryDoc.ToDictionary();
                Dictionary<string, object> toRemove = new Dictionary<string, Object>();
                foreach (var kvp in territoryDocData) {
                    if (kvp.Key == FirestoreDatabaseVariables.Field_Timestamp) continue;
                    // A territory listed in territoryIdsToRemove has every field except the
                    // timestamp marked for deletion, whatever its content.
                    if (territoryIdsToRemove.Contains(territoryId)) {
                        toRemove[kvp.Key] = FieldValue.Delete;
                        continue;
                    }

                    Dictionary<string, object> kvpDict = kvp.Value as Dictionary<string, object>;
                    // Fields that are not maps, or that have no timestamp parsable as a long, are
                    // left in place.
                    if (kvpDict == null || !kvpDict.TryGetValue(FirestoreDatabaseVariables.Field_Timestamp, out var timestampObj)) continue;
                    if (!long.TryParse(timestampObj != null ? timestampObj.ToString() : null, out var timestampMilliseconds)) continue;

                    // A key with one part is an address ID and a key with two parts has the
                    // apartment ID as its second part. Keys with other part counts, or with parts
                    // that are not integers, are ignored.
                    string[] territoryAddressSplit = kvp.Key.Split('|');
                    if (territoryAddressSplit.Length == 1) {
                        if (int.TryParse(territoryAddressSplit[0], out var territoryAddressID)) {
                            TerritoryAddress? territoryTerritoryAddress = congregationData.TerritoryAddresses.FirstOrDefault(a => a.ID == territoryAddressID);
                            // The field is removed when the local address is missing, deleted or
                            // moved to another territory, or when the app copy is not newer. For
                            // example, an app timestamp of 1000 against a local Timestamp of 1500
                            // gives 1000 <= 1500, so the field is deleted.
                            if (territoryTerritoryAddress == null || territoryTerritoryAddress.Deleted || territoryTerritoryAddress.TerritoryID != territoryId || timestampMilliseconds <= territoryTerritoryAddress.Timestamp) toRemove[kvp.Key] = FieldValue.Delete;
                        }
                    } else if (territoryAddressSplit.Length == 2) {
                        if (int.TryParse(territoryAddressSplit[1], out var territoryAddressID)) {
                            TerritoryAddressApartment? territoryTerritoryAddressApartment = congregationData.TerritoryAddressApartments.FirstOrDefault(a => a.ID == territoryAddressID);
                            if (territoryTerritoryAddressApartment == null || territoryTerritoryAddressApartment.Deleted || territoryTerritoryAddressApartment.TerritoryID != territoryId || timestampMilliseconds <= territoryTerritoryAddressApartment.Timestamp) toRemove[kvp.Key] = FieldValue.Delete;
                        }
                    }
                }

                if (toRemove.Count <= 0) continue;
                // The document is deleted outright only when it has no top-level timestamp and
                // every other field is being removed. Otherwise only the marked fields are
                // deleted.
                if (!territoryDocData.ContainsKey(FirestoreDatabaseVariables.Field_Timestamp) && toRemove.Count == territoryDocData.Count(a => a.Key != FirestoreDatabaseVariables.Field_Timestamp)) await territoryDoc.Reference.DeleteAsync().ConfigureAwait(false);
                else await territoryDoc.Reference.UpdateAsync(toRemove).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Reads and decrypts the JSON array stored in the document, keeps the stored entries the
        /// user cannot access, replaces the accessible ones with accessible entries from
        /// territoryDataNew, and returns the merge.
        /// </summary>
        private async Task<JArray> JSonTerritoryConvertAppToFormatAsync(DocumentReference docRef, object territoryDataNew) {
            JArray jArrayTerritory = new JArray();
            DocumentSnapshot documentTerritory = await docRef.GetSnapshotAsync().ConfigureAwait(false);
            // A missing document, or one without a data field, starts the merge from an empty
            // array.
            if (documentTerritory.Exists && documentTerritory.ContainsField(FirestoreDatabaseVariables.Field_Data)) {
                string encryptedString = documentTerritory.GetValue<string>(FirestoreDatabaseVariables.Field_Data);
                var decryptResult = EncryptionHelper.DecryptDecompressAppData(congregationData, encryptedString, congregationData.AppCongregationDataKey);
                // A failed decrypt throws instead of returning, so stored data is never silently
                // replaced by the new entries alone.
                if (!decryptResult.IsSuccess()) throw new InvalidOperationException(decryptResult.GetError());
                jArrayTerritory = JArray.Parse(decryptResult.Value!);
            }

            Dictionary<long, JToken> dictTerritory = new Dictionary<long, JToken>();
            List<JToken> lisTerritory = new List<JToken>();
            foreach (var jTokenTerrAdd in jArrayTerritory) {
                PublisherReport? reportTerrAddApp = jTokenTerrAdd.ToObject<PublisherReport>();
                // Stored entries with no positive ID are kept unchanged. Stored entries the user
                // can access are dropped here, because the new data supplies them.
                if (reportTerrAddApp == null || reportTerrAddApp.ID <= 0) {
                    lisTerritory.Add(jTokenTerrAdd);
                } else if (!AccessRules.CanAccessPublisherReport(congregationData, reportTerrAddApp)) {
                    dictTerritory[reportTerrAddApp.ID] = jTokenTerrAdd;
                }
            }
            // New entries without a positive ID, or that the user cannot access, are skipped. The
            // others overwrite any stored entry with the same ID.
            foreach (var jTokenTerrAdd in JArray.FromObject(territoryDataNew)) {
                PublisherReport? reportTerrAdd = jTokenTerrAdd.ToObject<PublisherReport>();
                if (reportTerrAdd == null || reportTerrAdd.ID <= 0) continue;
                if (!AccessRules.CanAccessPublisherReport(congregationData, reportTerrAdd)) continue;
                dictTerritory[reportTerrAdd.ID] = jTokenTerrAdd;
            }
            // For example, stored [ID 3 inaccessible, ID 4 accessible, ID 0] with new [ID 4, ID 5
            // inaccessible] gives the keyed entries old 3 and new 4, then old 0.
            return new JArray(dictTerritory.Values.Concat(lisTerritory));
        }
    }
}
