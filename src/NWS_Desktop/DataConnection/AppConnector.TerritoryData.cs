/*
 * Pushes locally changed territories, with their addresses and apartments, to the congregation's
 * Firestore records as encrypted payloads. Every write is queued in one batch and committed
 * together. Each id either deletes its server documents or gets a fresh encrypted payload. After
 * the commit, a refresh timestamp and the congregation expiry are updated, then addresses are
 * cleaned up, logs are saved and the local send flags are reset. Any exception is caught, leaves
 * the app in Error status and returns false.
 */
using Google.Cloud.Firestore;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace NWS_Desktop.DataConnection
{
    /// <summary>Class to handle communication and connection between the firestore database and the application</summary>
    public partial class AppConnector : ObservableObject
    {
        /// <summary>Updates server with locally changed data</summary>
        /// <param name="ItemIds">List of ids of the objects changed locally</param>
        public async Task<bool> SendTerritoryAppData(List<int> ItemIds)
        {
            // The operation is disposed in the finally block, so it ends on every exit path,
            // including the early return for an empty list.
            var operation = DiagnosticLogHelper.BeginOperation("AppPayloadSend", null);
            try
            {
                // This throw, like the one below, is caught by the catch block in this method, so
                // callers see a false result rather than an exception.
                if (ItemIds == null) { throw new ArgumentNullException("localIDs"); }
                // An empty list returns true without changing AppStatus or touching the server.
                if (ItemIds.Count == 0)
                {
                    return true;
                }
                // The caller needs either administrator rights or edit rights on territories;
                // otherwise the send fails with Error status.
                if (!congregationData.UserAccess.IsCongregationAdministrator &&
                  !AccessRules.CanEditDataType(congregationData, DataTypes.Territory))
                {
                    throw new UnauthorizedAccessException(DataTypes.Territory.ToString());
                }

                AppStatus = AppStatus.Connecting;

                var serverLogs = new List<ServerLog>();
                var refreshTimestamps = new Dictionary<string, long>();

                //Set reference for congregation records
                var cogRef = db.Collection(FirestoreDatabaseVariables.CollectionRoot).Document(HelperMethods.FormatEncryptedCode(congregationData.Congregation.ID));
                var dataCollection = cogRef.Collection(FirestoreDatabaseVariables.Collection_Territories);
                var addressesRef = cogRef.Collection(FirestoreDatabaseVariables.Collection_TerritoryAddresses);
                var refreshDoc = db.Collection(FirestoreDatabaseVariables.CollectionRoot).Document(HelperMethods.FormatEncryptedCode(congregationData.Congregation.ID)).Collection(FirestoreDatabaseVariables.Collection_SharedData).Document(FirestoreDatabaseVariables.Document_DataTimestamps);
                // One timestamp is taken before the loop, so every document, payload and refresh
                // entry written in this send carries the same value.
                var cutoffTicks = HelperMethods.GetTimestampUtcNow;

                var authoritativeIds = new HashSet<int>(congregationData.AuthoritativeTerritoryAppRefreshIDs);

                // Nothing reaches the server until CommitAsync below, so a failure before the
                // commit leaves the server unchanged.
                var batch = db.StartBatch();
                // Gathers one line per id and becomes the text of the single server log created
                // after the loop.
                var keyPrefix = string.Empty;

                foreach (int TerritoryId in ItemIds)
                {
                    DocumentReference dbObjRef = dataCollection.Document(TerritoryId.ToString());
                    DocumentReference dbAssignmentRef = addressesRef.Document(TerritoryId.ToString());

                    var obj = congregationData.Territories.FirstOrDefault(a => a.ID == TerritoryId);
                    if (obj != null)
                    {
                        keyPrefix = $"{keyPrefix}Server update attempted:" + SharingLogBuilder.DescribeLogObject(congregationData, obj) + Environment.NewLine;
                    }
                    else
                    {
                        keyPrefix = $"{keyPrefix}Server update attempted: #" + TerritoryId.ToString() + Environment.NewLine;
                    }

                    // A territory that is missing locally, flagged deleted, or not assigned or
                    // open for self-assignment has both its territory document and its address
                    // document removed instead of written.
                    if (obj == null || obj.Deleted || !congregationData.IsTerritoryAssignedOrAvailableSelfAssign(obj, 0))
                    {
                        batch.Delete(dbObjRef);
                        batch.Delete(dbAssignmentRef);
                        DiagnosticLogHelper.RecordAppPayload(DiagnosticLogHelper.LogEventKind.AppSendPrepared, DataTypes.Territory, "Deleted", TerritoryId.ToString(), true);
                        continue;
                    }

                    var territoryPayload = DataExportHelper.SerializeObjectOrEmpty(obj, _jsonSettings, null);
                    // Addresses and apartments are picked by TerritoryID, so each payload carries
                    // only the children of this territory.
                    var addressPayloads = DataExportHelper.SerializeNonNullItems(congregationData.TerritoryAddressesList.Where(a => a.TerritoryID == TerritoryId).ToList(), _jsonSettings, null);
                    var apartmentPayloads = DataExportHelper.SerializeNonNullItems(congregationData.TerritoryAddressApartmentsList.Where(a => a.TerritoryID == TerritoryId).ToList(), _jsonSettings, null);

                    // For ids in the authoritative set, the Timestamp key of the territory and of
                    // every address and apartment payload is overwritten with the shared cutoff
                    // value. This relies on the serialized objects supporting a string indexer
                    // through dynamic.
                    if (authoritativeIds.Contains(TerritoryId))
                    {
                        ((dynamic)territoryPayload)["Timestamp"] = cutoffTicks;
                        foreach (var assignment in addressPayloads)
                        {
                            ((dynamic)assignment)["Timestamp"] = cutoffTicks;
                        }
                        foreach (var assignmentLine in apartmentPayloads)
                        {
                            ((dynamic)assignmentLine)["Timestamp"] = cutoffTicks;
                        }
                    }

                    var payload = new { Territory = territoryPayload, TerritoryAddresses = addressPayloads, TerritoryAddressApartments = apartmentPayloads };
                    // Serialization and encryption run on the thread pool, and because of
                    // ConfigureAwait(false) the rest of the method may continue off the calling
                    // thread.
                    var encryptedPayload = await Task.Run(() => SerializeAndEncrypt(payload)).ConfigureAwait(false);

                    // Set without merge options replaces the whole territory document, and the
                    // expiry is one year ahead in UTC.
                    batch.Set(dbObjRef, new Dictionary<string, object>
                    {
                        { "TerritoryAppData", encryptedPayload },
                        { "ExpiryDate", DateTime.Now.AddYears(1).ToUniversalTime() },
                        { "Timestamp", cutoffTicks }
                    });
                }

                serverLogs.Add(SharingLogBuilder.CreateAppLog(congregationData, DataTypes.Territory, keyPrefix, true, false, null));
                var dataTypeKey = AccessRules.GetDataTypeKey(DataTypes.Territory);
                refreshTimestamps[dataTypeKey] = cutoffTicks;
                // Merging keeps the other data types' entries in the timestamps document and
                // changes only the territory key.
                batch.Set(refreshDoc, refreshTimestamps, SetOptions.MergeAll);
                SetFieldsForLastModifiedStampInBatch(batch, refreshDoc);
                // The merge extends only the congregation expiry field and leaves other fields on
                // the congregation document untouched.
                batch.Set(cogRef, new Dictionary<string, object>
                {
                    { FirestoreDatabaseVariables.Field_ExpiryDate, DateTime.Now.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_SHARED_CONGREGATION).ToUniversalTime() }
                }, SetOptions.MergeAll);
                // If the commit throws, the cleanup, log saving and flag resets below are skipped,
                // so the local send flags stay set.
                await batch.CommitAsync();
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.AppSendAcknowledged, "AppPayloadSend", () => new { DataType = DataTypes.Territory.ToString(), Ids = string.Join(",", ItemIds) });

                // Runs after the batch commit and outside it, using the same addresses collection
                // and authoritative ids.
                await DeleteTerritoryAddressesApp(ItemIds, addressesRef, authoritativeIds).ConfigureAwait(false);
                await ServerLogSync.SaveAppLogs(congregationData, db, serverLogs);

                // The send-to-app flags are cleared for territories, addresses and apartments only
                // when the commit and the calls after it have succeeded.
                congregationData.ResetSendToAppFlags(DataTypes.Territory, false, true);
                congregationData.ResetSendToAppFlags(DataTypes.TerritoryAddress, false, true);
                congregationData.ResetSendToAppFlags(DataTypes.TerritoryAddressApartment, false, true);
                AppStatus = AppStatus.Connected;
                return true;
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "AppPayloadSendFailure", () => new
                {
                    ErrorMessage = ex.Message,
                    FullError = ex.ToString()
                });
                AppStatus = AppStatus.Error;
                AppStatusTextMain = AppStatusTextSecondary = string.Empty;
                // The text is appended, so messages from repeated failures build up until
                // ErrorMessage is cleared elsewhere.
                ErrorMessage += "Unable to synchronize assignment data with your local device. Please check your connection and try again." + Environment.NewLine + ex.ToString();
                return false;
            }
            finally
            {
                operation?.Dispose();
            }
        }
    }
}
