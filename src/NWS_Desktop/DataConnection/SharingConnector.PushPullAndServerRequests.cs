/*
 * Pushes one encrypted shared-data item to Cloud Firestore, clears local data before a pull, and
 * sends server requests that remove a congregation's shared data, resend a verification code or
 * email all elders. The async methods report results through SharingStatus (Syncing while working,
 * then Connected, InternetError or ConnectionError) and by appending to ErrorMessage instead of
 * throwing, so callers inspect SharingStatus after awaiting. They also update the progress texts
 * on _nwsDataObject for display. Cloud function URLs are built from the SharingRegions entry whose
 * ID matches Settings.SharingServerRegion, followed by a per-function constant.
 * RemoveCongregationAndSharedData calls RemoveSharedData first and continues only if that call
 * left SharingStatus at Connected.
 */
using Firebase.Auth;
using Firebase.Storage;
using Flurl;
using Flurl.Http;
using Google.Api.Gax;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Gmail.v1;
using Google.Apis.Services;
using Google.Cloud.Firestore;
using Google.Cloud.Firestore.V1;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace NWS_Desktop.DataConnection
{
    public partial class SharingConnector : ObservableObject
    {
        /// <summary>
        /// Replaces one document in the shared-data collection with an encrypted copy of
        /// dataObject, merges timestampObject into the timestamps document, and then appends the
        /// encrypted sharingLogs to the logs document. The delete, the set and the timestamp merge
        /// go into one WriteBatch, so Firestore applies all of them or none. The log append is a
        /// separate write and runs only after the batch has committed.
        /// </summary>
        public async System.Threading.Tasks.Task PushSharedData(string dataName, string dataDocument, object dataObject, object timestampObject, List<SharingLog> sharingLogs)
        {
            // Shows which item is being pushed. The text is cleared at the end of the try block,
            // but it stays set if an exception is thrown.
            _nwsDataObject.SharingSyncProgressTextSecondary = dataName;

            try
            {
                // When db is null nothing is written and SharingStatus is left as it was. Only the
                // progress text is cleared.
                if (db != null)
                {
                    // Set Status
                    SharingStatus = SharingStatusTypes.Syncing;

                    // SharingLogs - NOT Compressed or Encrypted
                    var sharingLogsString = Newtonsoft.Json.JsonConvert.SerializeObject(sharingLogs.ToList(), logSerializerSettings);

                    // SharingLogs - Compressed & Encrypted
                    bool isCompressedEncrypted = false;
                    // The logs are compressed and encrypted before the data. If this step fails,
                    // the method stops before any batch is built, and the second value returned is
                    // appended to ErrorMessage.
                    var sharingLogsCompressedEncrypted = "";

                    (isCompressedEncrypted, sharingLogsCompressedEncrypted) = CompressEncryptSharedData(sharingLogsString);

                    if (isCompressedEncrypted == true)
                    {
                        // Data
                        WriteBatch batch = db.StartBatch();

                        // The delete and the later Set target the same document and are committed
                        // together. Readers therefore see either the previous document or the new
                        // one, never a state in between.
                        batch.Delete(_sharedDataCollectionReference.Document(dataDocument));

                        // Uses jsonSettings, while the logs above use logSerializerSettings, so
                        // the two are serialized with their own settings.
                        var data = Newtonsoft.Json.JsonConvert.SerializeObject(dataObject, jsonSettings);

                        // Both values are overwritten by the tuple assignment below. Only the
                        // data's own result decides the branch that follows.
                        isCompressedEncrypted = false;
                        var dataCompressedEncrypted = "";

                        (isCompressedEncrypted, dataCompressedEncrypted) = CompressEncryptSharedData(data);

                        // If the data cannot be encrypted, the batch is abandoned without
                        // CommitAsync, so the queued delete never reaches the server.
                        if (isCompressedEncrypted == true)
                        {
                            // Firebase property values must be either an object or a primitive. The Hashset<String> data type is not supported.
                            var returnData = new { data = dataCompressedEncrypted };

                            // The encrypted text is stored under a single "data" field of an
                            // anonymous object, which Firestore accepts as a map of primitives.
                            batch.Set(_sharedDataCollectionReference.Document(dataDocument), returnData);

                            // Timestamp
                            batch.Set(_dataTimestampsDocumentReference, timestampObject, SetOptions.MergeAll);

                            // Nothing is sent to Firestore until this commit. An RpcException
                            // raised here is handled by the outer catch.
                            await batch.CommitAsync();

                            // Sharing Logs
                            try
                            {
                                // ArrayUnion adds the encrypted log string to the "logs" array
                                // only if that exact string is not already present. MergeAll keeps
                                // the document's other fields. The expiryDate is moved forward on
                                // every push to the current time plus
                                // DATA_EXPIRY_DAYS_SHARING_LOGS days, converted to UTC.
                                await _sharingLogsDocumentReference.SetAsync(new { logs = FieldValue.ArrayUnion(sharingLogsCompressedEncrypted), expiryDate = DateTime.Now.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_SHARING_LOGS).ToUniversalTime() }, SetOptions.MergeAll);
                            }
                            catch (Exception ex1)
                            {
                                // A failed log write is only written to the error log. The data
                                // batch has already committed, so the status below still becomes
                                // Connected.
                                LogWriter.WriteErrorLog("SharingConnector => Send Push Log File Error: " + ex1.ToString());
                            }

                            // Set Status
                            SharingStatus = SharingStatusTypes.Connected;
                        }
                        else
                        {
                            // Set Status
                            SharingStatus = SharingStatusTypes.ConnectionError;
                            // The data could not be encrypted, so the status is set to
                            // ConnectionError and the message appends the text returned by
                            // CompressEncryptSharedData.
                            ErrorMessage += "PushSharedData Error. " + _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + dataCompressedEncrypted;
                        }
                    }
                    else
                    {
                        // Set Status
                        SharingStatus = SharingStatusTypes.ConnectionError;
                        // This is the same handling as above, reached when the logs themselves
                        // could not be encrypted.
                        ErrorMessage += "PushSharedData Error. " + _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + sharingLogsCompressedEncrypted;
                    }
                }

                // Reached on success, when db is null and when encryption fails. It is skipped
                // when an exception is thrown.
                _nwsDataObject.SharingSyncProgressTextSecondary = "";
            }
            catch (Grpc.Core.RpcException ex)
            {
                // The exception text decides whether the failure is classed as an internet problem
                // or a general connection error.
                if (CongregationSharingHelpers.IsInternetError(ex.ToString()))
                {
                    SharingStatus = SharingStatusTypes.InternetError;
                }
                else
                {
                    SharingStatus = SharingStatusTypes.ConnectionError;
                }

                // ErrorMessage is appended to rather than replaced, so errors from several calls
                // accumulate until something else clears it.
                ErrorMessage += "PushSharedData Rpc Error: " + ex.ToString();
            }
            catch (Exception ex)
            {
                // Same classification as the RpcException case, applied to every other exception
                // type, including serialization and encryption errors.
                if (CongregationSharingHelpers.IsInternetError(ex.ToString()))
                {
                    SharingStatus = SharingStatusTypes.InternetError;
                }
                else
                {
                    SharingStatus = SharingStatusTypes.ConnectionError;
                }

                ErrorMessage += "PushSharedData General Error: " + ex.ToString();
            }
        }

        /// <summary>
        /// Discards local data for one shared data type, or for every type when pullAllData is
        /// true. Each check is a separate if, not an else-if, so with pullAllData every branch runs
        /// from top to bottom. The four congregation-level types only set their stored timestamp to
        /// -1. All other types call a Clear or Reset method on _nwsDataObject, passing true.
        /// </summary>
        public void ProcessPullData(SharedDataTypes sharedDataType, bool pullAllData = false)
        {
            // ---------------
            // CONGREGATION
            if (sharedDataType == SharedDataTypes.Congregation || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.DataTimestamps.CongregationTimestamp = (-1);
            }

            // As with the congregation timestamp, the app, schedule and territory timestamps are
            // set to -1 rather than having data removed.
            if (sharedDataType == SharedDataTypes.CongregationApp || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.DataTimestamps.CongregationAppTimestamp = (-1);
            }

            if (sharedDataType == SharedDataTypes.CongregationSchedule || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.DataTimestamps.CongregationScheduleTimestamp = (-1);
            }

            if (sharedDataType == SharedDataTypes.CongregationTerritory || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.DataTimestamps.CongregationTerritoryTimestamp = (-1);
            }

            // From here on, each type removes its local records through a dedicated Clear or Reset
            // method instead of changing a timestamp.
            if (sharedDataType == SharedDataTypes.CongregationEvent || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllCongregationEvents(true);
            }

            if (sharedDataType == SharedDataTypes.CongregationAnnouncement || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllCongregationAnnouncements(true);
            }

            if (sharedDataType == SharedDataTypes.CongregationDocument || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllCongregationDocuments(true);
            }

            if (sharedDataType == SharedDataTypes.CongregationFieldServiceReport || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllCongregationFieldServiceReports(true);
            }

            // ---------------
            // FIELD SERVICE GROUP
            if (sharedDataType == SharedDataTypes.FieldServiceGroup || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllFieldServiceGroups(true);
            }

            // ---------------
            // OTHER GROUP
            if (sharedDataType == SharedDataTypes.OtherGroup || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllOtherGroups(true);
            }

            // ---------------
            // FAMILY
            if (sharedDataType == SharedDataTypes.Family || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllFamilies(true);
            }

            // ---------------
            // CIRCUIT
            if (sharedDataType == SharedDataTypes.Circuit || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllCircuits(true);
            }

            // ---------------
            // PUBLIC SPEAKER CONGREGATION & PUBLIC SPEAKER & PUBLIC SPEAKER REQUEST
            if (sharedDataType == SharedDataTypes.PublicSpeakerCongregation || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllPublicSpeakerCongregations(true);
            }

            // Public speakers have their own branch, separate from speaker congregations and
            // speaker requests, so each can be cleared alone.
            if (sharedDataType == SharedDataTypes.PublicSpeaker || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllPublicSpeakers(true);
            }

            if (sharedDataType == SharedDataTypes.PublicSpeakerRequest || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllPublicSpeakerRequests(true);
            }

            // ---------------
            // LITERATURE REQUEST
            if (sharedDataType == SharedDataTypes.LiteratureRequest || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllLiteratureRequests(true);
            }

            // ---------------
            // LITERATURE ITEM
            if (sharedDataType == SharedDataTypes.LiteratureItem || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllLiteratureItems(true);
            }

            // ---------------
            // MEETING ATTENDANCE RECORD
            if (sharedDataType == SharedDataTypes.MeetingAttendanceRecord || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllMeetingAttendanceRecords(true);
            }

            // ---------------
            // PERSON & AWAY PERIOD & EMERGENCY CONTACT
            if (sharedDataType == SharedDataTypes.Person || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllPersons(true);
            }

            // Away periods and emergency contacts are cleared independently of persons. Pulling
            // only Person leaves both of these collections as they are.
            if (sharedDataType == SharedDataTypes.AwayPeriod || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllAwayPeriods(true);
            }

            if (sharedDataType == SharedDataTypes.EmergencyContact || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllEmergencyContacts(true);
            }

            // ---------------
            // PUBLISHER REPORT
            if (sharedDataType == SharedDataTypes.PublisherReport || pullAllData)
            {
                // Delete ALL Data
                if (!_nwsDataObject.Congregation.DisablePublisherReportsSharing)
                {
                    // Publisher reports are kept when the congregation has disabled their sharing,
                    // even when pullAllData is true.
                    _nwsDataObject.ClearAllPublisherReports(true);
                }
            }

            // ---------------
            // CLM
            if (sharedDataType == SharedDataTypes.CLMSchedule || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllCLMSchedules(true);
            }

            // CLM assignments are cleared separately from CLM schedules. Pulling one type does not
            // touch the other.
            if (sharedDataType == SharedDataTypes.CLMAssignment || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllCLMAssignments(true);
            }

            // ---------------
            // WEEKEND MeetingS
            if (sharedDataType == SharedDataTypes.WeekendMeetingSchedule || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllWeekendMeetingSchedules(true);
            }

            // Public talk, weekend and field service assignments each have their own clear method
            // and enum value.
            if (sharedDataType == SharedDataTypes.AssignmentPublicTalk || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllAssignmentsPT(true);
            }

            if (sharedDataType == SharedDataTypes.AssignmentWeekend || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllAssignmentsWeekend(true);
            }

            if (sharedDataType == SharedDataTypes.AssignmentFieldService || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllAssignmentsFieldService(true);
            }

            // ---------------
            // DUTIES
            if (sharedDataType == SharedDataTypes.Duty || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllDuties(true);
            }

            // ---------------
            // FIELD SERVICE
            if (sharedDataType == SharedDataTypes.FieldServiceLocation || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllFieldServiceLocations(true);
            }

            // FieldServiceMeeting calls ClearAllFieldService, a different method from the location
            // and template branches around it.
            if (sharedDataType == SharedDataTypes.FieldServiceMeeting || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllFieldService(true);
            }

            if (sharedDataType == SharedDataTypes.FieldServiceTemplate || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllFieldServiceTemplates(true);
            }

            // --------------
            // PUBLIC WITNESSING & RESERVATIONS & TEMPLATES
            if (sharedDataType == SharedDataTypes.PublicWitnessingLocation || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllPublicWitnessing(true);
            }

            // The template type calls the same method as the location branch. With pullAllData,
            // ClearAllPublicWitnessing therefore runs twice.
            if (sharedDataType == SharedDataTypes.PublicWitnessingTemplate || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllPublicWitnessing(true);
            }

            // Reservations have their own clear method, separate from locations and templates.
            if (sharedDataType == SharedDataTypes.PublicWitnessingReservation || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllPublicWitnessingReservations(true);
            }

            // --------------
            // MAINTENENACE
            if (sharedDataType == SharedDataTypes.MaintenanceTask || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllMaintenance(true);
            }

            // Maintenance task categories are cleared independently of maintenance tasks.
            if (sharedDataType == SharedDataTypes.MaintenanceTaskCategory || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllMaintenanceTaskCategories(true);
            }

            // ---------------
            // COVisitActivity
            if (sharedDataType == SharedDataTypes.COVisitActivity || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllCOVisitActivities(true);
            }

            // ---------------
            // TERRITORIES
            if (
                    sharedDataType == SharedDataTypes.Territory1 ||
                    sharedDataType == SharedDataTypes.Territory2 ||
                    sharedDataType == SharedDataTypes.Territory3 ||
                    pullAllData
                )
            {
                // Delete ALL Data
                _nwsDataObject.ClearAllTerritories(true);
            }

            // The three numbered address types share one branch, so pulling any one of them resets
            // all addresses.
            if (
                    sharedDataType == SharedDataTypes.TerritoryAddress1 ||
                    sharedDataType == SharedDataTypes.TerritoryAddress2 ||
                    sharedDataType == SharedDataTypes.TerritoryAddress3 ||
                    pullAllData
                )
            {
                // Delete ALL Data
                _nwsDataObject.ResetAddresses(true);
            }

            // Apartments follow the same pattern: any of the three numbered types triggers one
            // ResetApartments call.
            if (
                    sharedDataType == SharedDataTypes.TerritoryAddressApartment1 ||
                    sharedDataType == SharedDataTypes.TerritoryAddressApartment2 ||
                    sharedDataType == SharedDataTypes.TerritoryAddressApartment3 ||
                    pullAllData
                )
            {
                // Delete ALL Data
                _nwsDataObject.ResetApartments(true);
            }

            // Territory assignments, campaigns, categories, areas and labels each map to exactly
            // one enum value.
            if (sharedDataType == SharedDataTypes.TerritoryAssignment || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ResetAssignments(true);
            }

            if (sharedDataType == SharedDataTypes.TerritoryCampaign || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearCampaigns(true);
            }

            if (sharedDataType == SharedDataTypes.TerritoryCategory || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ClearCategories(true);
            }

            if (sharedDataType == SharedDataTypes.TerritoryArea || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ResetTerritoryAreas(true);
            }

            if (sharedDataType == SharedDataTypes.TerritoryLabel || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ResetTerritoryLabels(true);
            }

            // ---------------
            // TASK USER
            if (sharedDataType == SharedDataTypes.UserTask || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ResetUserTasks(true);
            }

            // ---------------
            // EMAIL Template
            if (sharedDataType == SharedDataTypes.EmailTemplate || pullAllData)
            {
                // Delete ALL Data
                _nwsDataObject.ResetEmailTemplates(true);
            }
        }

        /// <summary>
        /// Removes all shared data, sharing logs and shared persons for the congregation. It then
        /// writes a tombstone to the congregation's node in collection "c1", with the code cleared,
        /// deleted set to true and a new expiry date. The congregationID argument is only
        /// validated. The hash and the removal both use _nwsDataObject.Congregation.ID.
        /// </summary>
        public async System.Threading.Tasks.Task RemoveCongregationAndSharedData(string congregationID)
        {
            try
            {
                SharingStatus = SharingStatusTypes.Syncing;
                _nwsDataObject.SharingSyncProgressTextMain = _nwsDataObject.ProgramUI.Processing;

                // With an invalid ID or no Firebase sign-in, nothing is removed and control falls
                // through to set Connected.
                if (congregationID.IsCongregationIDValid() && firebaseAuth != null)
                {
                    // Remove all shared data
                    await RemoveSharedData(_nwsDataObject.Congregation.ID, true, true, true);

                    // RemoveSharedData catches its own exceptions and signals failure only through
                    // SharingStatus. Returning here leaves that error status and message in place,
                    // and the tombstone is not written.
                    if (SharingStatus != SharingStatusTypes.Connected)
                    {
                        return;
                    }
                    
                    // Hash ID
                    var congregationIDHash = _nwsDataObject.Congregation.ID.GetCongregationIDHash();

                    // Create Congregation Node
                    DocumentReference docRef = db.Collection("c1").Document(congregationIDHash);
                    // The node key is the hashed ID. Writing it with MergeAll keeps any fields not
                    // listed here.
                    var data = new Dictionary<string, object>
                    {
                        { "code", "" },
                        { "expiryDate", DateTime.Now.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_SHARED_CONGREGATION) .ToUniversalTime() },
                        { "deleted", true }
                    };

                    // The tombstone's expiryDate is DATA_EXPIRY_DAYS_SHARED_CONGREGATION days from
                    // now, converted to UTC.
                    await docRef.SetAsync(data, SetOptions.MergeAll);
                }

                // Also reached when the validity check fails, so a skipped removal reports
                // Connected as well.
                SharingStatus = SharingStatusTypes.Connected;
            }
            catch (Grpc.Core.RpcException ex)
            {
                if (CongregationSharingHelpers.IsInternetError(ex.ToString()))
                {
                    SharingStatus = SharingStatusTypes.InternetError;
                }
                else
                {
                    SharingStatus = SharingStatusTypes.ConnectionError;
                }

                ErrorMessage += "RemoveCongregation Rpc Error: " + ex.ToString();
            }
            catch (Exception ex)
            {
                if (CongregationSharingHelpers.IsInternetError(ex.ToString()))
                {
                    SharingStatus = SharingStatusTypes.InternetError;
                }
                else
                {
                    SharingStatus = SharingStatusTypes.ConnectionError;
                }

                ErrorMessage += "RemoveCongregation General Error: " + ex.ToString();
            }
        }

        /// <summary>
        /// Performs up to three removals in a fixed order, each controlled by its own flag. First a
        /// cloud function deletes the shared data, then the "logs" subcollection is emptied, then
        /// the "sP" subcollection is emptied. All three use the hash of
        /// _nwsDataObject.Congregation.ID. An exception in any step skips the steps after it and
        /// sets an error status.
        /// </summary>
        public async System.Threading.Tasks.Task RemoveSharedData(string congregationID, bool removeCongregationData, bool removeSharingLogs, bool removeSharedPersons)
        {
            try
            {
                SharingStatus = SharingStatusTypes.Syncing;

                // This guard matches RemoveCongregationAndSharedData. When it fails, no removal
                // happens and the status still ends as Connected.
                if (congregationID.IsCongregationIDValid() && firebaseAuth != null)
                {
                    // Hash ID
                    var congregationIDHash = _nwsDataObject.Congregation.ID.GetCongregationIDHash();

                    // Data - Call the Cloud Function
                    if (removeCongregationData)
                    {
                        // Each step replaces the secondary progress text with its own label, and
                        // the text is cleared at the end.
                        _nwsDataObject.SharingSyncProgressTextSecondary = _nwsDataObject.ProgramUI.DeletingAllSharedData;

                        // If no region matches the setting, the null-conditional yields null, and
                        // the concatenation leaves only the function constant as the URL. The body
                        // sends the hashed congregation ID as Code. The Firebase token is sent as
                        // a bearer token, and ReceiveString awaits the full response.
                        await (_nwsDataObject.SharingRegions.FirstOrDefault(x => x.ID == _nwsDataObject.Settings.SharingServerRegion)?.CloudFunction + ProgramConstants.CONGREGATION_SHARING_CLOUD_FUNCTION_REMOVE_ALL_SHARED_DATA)
                                        .WithHeader("Content-Type", "application/json; charset=utf-8")
                                        .WithOAuthBearerToken(firebaseAuth.FirebaseToken)
                                        .PostJsonAsync(new { Code = congregationIDHash })
                                        .ReceiveString();
                    }

                    // Sharing Logs
                    if (removeSharingLogs)
                    {
                        _nwsDataObject.SharingSyncProgressTextSecondary = _nwsDataObject.ProgramUI.DeletingAllSharingLogs;

                        // All deletes are queued from a single snapshot and committed at once.
                        // Documents added after the snapshot is read are not included.
                        WriteBatch batch = db.StartBatch();

                        QuerySnapshot docs = await db.Collection("c1").Document(congregationIDHash).Collection("logs").GetSnapshotAsync();

                        foreach (DocumentSnapshot doc in docs.Documents)
                        {
                            // Each document is deleted through its own reference. An empty
                            // subcollection yields an empty batch.
                            batch.Delete(doc.Reference);
                        }

                        await batch.CommitAsync();
                    }

                    // Shared Persons
                    if (removeSharedPersons)
                    {
                        _nwsDataObject.SharingSyncProgressTextSecondary = _nwsDataObject.ProgramUI.DeletingAllSharedPersons;

                        // This is the same pattern as the log removal, applied to the "sP"
                        // subcollection under the same congregation node.
                        WriteBatch batch = db.StartBatch();

                        QuerySnapshot docs = await db.Collection("c1").Document(congregationIDHash).Collection("sP").GetSnapshotAsync();

                        foreach (DocumentSnapshot doc in docs.Documents)
                        {
                            batch.Delete(doc.Reference);
                        }

                        await batch.CommitAsync();
                    }
                }

                // Cleared only on the success path. After an exception the last step's label
                // remains.
                _nwsDataObject.SharingSyncProgressTextSecondary = "";

                // Reaching this point means every requested step finished without throwing.
                SharingStatus = SharingStatusTypes.Connected;
            }
            catch (Grpc.Core.RpcException ex)
            {
                if (CongregationSharingHelpers.IsInternetError(ex.ToString()))
                {
                    SharingStatus = SharingStatusTypes.InternetError;
                }
                else
                {
                    SharingStatus = SharingStatusTypes.ConnectionError;
                }

                ErrorMessage += "RemoveData Rpc Error: " + ex.ToString();
            }
            catch (Exception ex)
            {
                if (CongregationSharingHelpers.IsInternetError(ex.ToString()))
                {
                    SharingStatus = SharingStatusTypes.InternetError;
                }
                else
                {
                    SharingStatus = SharingStatusTypes.ConnectionError;
                }

                ErrorMessage += "RemoveData General Error: " + ex.ToString();
            }
        }

        /// <summary>
        /// Asks the resend-verification cloud function to send the code again. The request carries
        /// an encrypted token instead of a Firebase bearer token. Unlike the other methods here, it
        /// does not set SharingStatus to Syncing or Connected, and it changes SharingStatus only
        /// inside its catch blocks.
        /// </summary>
        public void ResendVerificationCode(string congregationID)
        {
            // The token is the congregation ID, then TOKEN_DELIMITER, then the email lowercased
            // and trimmed. For example, an email typed with capitals and trailing spaces yields
            // the same token as its tidy form. The token is encrypted with
            // Config.SHARING_TOKEN_CODE. This line sits outside the try block, so an exception
            // from encryption reaches the caller.
            var token = EncryptionHelper.EncryptArgon2idAES256(congregationID + ProgramConstants.TOKEN_DELIMITER + _nwsDataObject.Settings.Email.ToLower().Trim(), _nwsDataObject.Config.SHARING_TOKEN_CODE);

            try
            {
                // Data - Call the Cloud Function
                (_nwsDataObject.SharingRegions.FirstOrDefault(x => x.ID == _nwsDataObject.Settings.SharingServerRegion)?.CloudFunction + ProgramConstants.CONGREGATION_SHARING_CLOUD_FUNCTION_RESEND_VERIFICATION_CODE)
                    .WithHeader("Content-Type", "application/json; charset=utf-8")
                    .PostJsonAsync(new { Token = token });
            }
            catch (Grpc.Core.RpcException ex)
            {
                // The region lookup and URL building follow the same rule as in RemoveSharedData.
                if (CongregationSharingHelpers.IsInternetError(ex.ToString()))
                {
                    SharingStatus = SharingStatusTypes.InternetError;
                }
                else
                {
                    SharingStatus = SharingStatusTypes.ConnectionError;
                }

                ErrorMessage += "ResendVerificationCode Rpc Error: " + ex.ToString();
            }
            catch (Exception ex)
            {
                if (CongregationSharingHelpers.IsInternetError(ex.ToString()))
                {
                    SharingStatus = SharingStatusTypes.InternetError;
                }
                else
                {
                    SharingStatus = SharingStatusTypes.ConnectionError;
                }

                ErrorMessage += "ResendVerificationCode General Error: " + ex.ToString();
            }
        }

        /// <summary>
        /// Posts a message to the email-all-elders cloud function. The body holds the congregation
        /// ID as stored, not hashed as in RemoveSharedData, together with the message, the user and
        /// the region passed in. The Firebase token is used as the bearer token.
        /// </summary>
        public async System.Threading.Tasks.Task EmailAllElders(string message, string user, string region)
        {
            try
            {
                SharingStatus = SharingStatusTypes.Syncing;
                _nwsDataObject.SharingSyncProgressTextMain = _nwsDataObject.ProgramUI.Processing;
                // Both progress texts are set before the request. Only the secondary text is
                // cleared afterwards.
                _nwsDataObject.SharingSyncProgressTextSecondary = _nwsDataObject.ProgramUI.NotifyingAllElders;

                // Call the Cloud Function
                await (_nwsDataObject.SharingRegions.FirstOrDefault(x => x.ID == _nwsDataObject.Settings.SharingServerRegion)?.CloudFunction + ProgramConstants.CONGREGATION_SHARING_CLOUD_FUNCTION_EMAIL_ALL_ELDERS)
                                    .WithHeader("Content-Type", "application/json; charset=utf-8")
                                    .WithOAuthBearerToken(firebaseAuth.FirebaseToken)
                                    .PostJsonAsync(new { Code = _nwsDataObject.Congregation.ID, Message = message, User = user, Region = region });

                // The response body is not read. Completing the await without an exception is
                // taken as success.
                _nwsDataObject.SharingSyncProgressTextSecondary = "";

                SharingStatus = SharingStatusTypes.Connected;
            }
            catch (Grpc.Core.RpcException ex)
            {
                if (CongregationSharingHelpers.IsInternetError(ex.ToString()))
                {
                    SharingStatus = SharingStatusTypes.InternetError;
                }
                else
                {
                    SharingStatus = SharingStatusTypes.ConnectionError;
                }

                // Error handling matches the other server requests: the exception text chooses
                // InternetError or ConnectionError, and the details are appended to ErrorMessage.
                ErrorMessage += "EmailAllElders Rpc Error: " + ex.ToString();
            }
            catch (Exception ex)
            {
                if (CongregationSharingHelpers.IsInternetError(ex.ToString()))
                {
                    SharingStatus = SharingStatusTypes.InternetError;
                }
                else
                {
                    SharingStatus = SharingStatusTypes.ConnectionError;
                }

                ErrorMessage += "EmailAllElders General Error: " + ex.ToString();
            }
        }
    }
}
