/*
 * Three routines with the same shape sync local duties, field service locations and field service
 * meetings with their shared Firestore documents. Each builds a dictionary of local items keyed by
 * ID string, reads the shared document, and passes both to SyncSpecificSharedDataList, which
 * returns a log, an error message, and lists of new and updated items. New items are converted to
 * the typed model and added locally. When updated items exist and the user has edit access, the
 * deduplicated local list is stamped with the current time, serialized, passed to
 * CompressEncryptSharedData and, on success, written back; otherwise the local timestamp takes the
 * server's value. Exceptions are caught, logged and returned in the log string instead of
 * propagating.
 */
using Flurl.Http;
using Google.Cloud.Firestore;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Syncfusion.Windows.Shared;
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace NWS_Desktop.DataConnection
{
    public partial class SharingConnector : ObservableObject
    {
        /// <summary>
        /// Returns the sharing log for this pass, which stays empty when nothing was reported.
        /// timestampsUpdated is dynamic, so it must expose a DutiesTimestamp member at runtime; a
        /// missing member throws and ends up in the catch below.
        /// </summary>
        private async Task <string> SyncDuties(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog = "";
            string syncErrorMessage;

            try
            {
                // Keeps the first entry for each ID so ToDictionary cannot throw on duplicates,
                // as in the field service locations version.
                var localDataDictionary = _nwsDataObject.Duties.GroupBy(p => p.ID)
                                        .Select(g => g.First()).ToDictionary(x => x.ID.ToString(), x => x as Object);

                // Both the document read and the later write are awaited inside the try, so
                // Firestore failures become log text rather than exceptions for the caller.
                var firebaseDataSnapshot = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_DUTIES).GetSnapshotAsync();
                (sharingLog, syncErrorMessage, var newDataList, var updatedDataList) = SyncSpecificSharedDataList(firebaseDataSnapshot, localDataDictionary);

                // Add sync error message to the sharing log
                if (!string.IsNullOrWhiteSpace(sharingLog))
                    sharingLog = $"{sharingLog}{System.Environment.NewLine}";

                // A non-blank error message skips all local and remote changes, leaving the duties
                // timestamp as it was.
                if (!string.IsNullOrWhiteSpace(syncErrorMessage))
                    sharingLog += syncErrorMessage + System.Environment.NewLine;
                else
                {
                    if (newDataList.Count > 0 || updatedDataList.Count > 0)
                    {
                        // Each new item arrives as an untyped object, so it is serialized to JSON
                        // and deserialized as Duty to get the typed model before it is added.
                        foreach (var streamlinedSongData in newDataList)
                        {
                            var jToken = JsonConvert.SerializeObject(streamlinedSongData);
                            Duty song = JsonConvert.DeserializeObject<Duty>(jToken);
                            _nwsDataObject.AddUpdateDuty(song, true);
                        }
                    }

                    // The whole local list is uploaded only when updated items were reported and
                    // the user may edit duties. Updates without edit access fall to the else
                    // branch and just adopt the server timestamp.
                    if (updatedDataList.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.Duty))
                    {
                        // The timestamp is set before the upload, so a failed encryption or a
                        // thrown SetAsync still leaves the local duties timestamp at the new
                        // value.
                        _nwsDataObject.DataTimestamps.DutiesTimestamp = HelperMethods.GetTimestampUtcNow;
                        // Records the new value in the caller's object so the caller can apply it
                        // once every data type has synced.
                        timestampsUpdated.DutiesTimestamp = _nwsDataObject.DataTimestamps.DutiesTimestamp; // Update timestamp that will be updated at the end

                        // Remove any duplicate duties
                        var distinctDutyList = _nwsDataObject.Duties.GroupBy(x => x.ID).Select(x => x.First()).ToList();
                        // Grouping by ID keeps the first duty of each ID, so the uploaded document
                        // holds one entry per ID even if the local list has duplicates.
                        var jDocument = JsonConvert.SerializeObject(distinctDutyList, jsonSettings);

                        (var encryptionSuccessful, var encryptedData) = CompressEncryptSharedData(jDocument);

                        // On failure the second tuple item holds the error text, and it replaces
                        // any earlier log content instead of being appended.
                        if (encryptionSuccessful)
                            await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_DUTIES).SetAsync(new SharedDataDocument<string>(encryptedData));
                        else
                            sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + encryptedData;
                    }
                    else
                    {
                        // Adopting the server timestamp marks the local data as matching the
                        // shared document when nothing needs uploading.
                        _nwsDataObject.DataTimestamps.DutiesTimestamp = serverDataTimestamp;
                    }
                }

                return sharingLog;
            }
            catch (Exception ex)
            {
                // The exception text is appended to whatever log was built before the failure, and
                // the combined text is both written to the error log and returned.
                sharingLog += System.Environment.NewLine + "SyncDuties Error: " + ex.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }
        
        /// <summary>
        /// Follows the same steps as SyncDuties, but uses the field service locations collection,
        /// document constant, timestamp property and sharing permission type.
        /// </summary>
        private async Task<string> SyncFieldServiceLocations(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog = "";
            string syncErrorMessage;

            try
            {
                // First-per-ID grouping means ToDictionary cannot throw on duplicate IDs; later
                // duplicates are left out of the comparison.
                var localDataDictionary = _nwsDataObject.FieldServiceLocations.GroupBy(p => p.ID)
                                        .Select(g => g.First()).ToDictionary(x => x.ID.ToString(), x => x as Object);

                // The snapshot is passed unchanged to SyncSpecificSharedDataList, which works out
                // what differs from the local dictionary.
                var firebaseDataSnapshot = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_FIELD_SERVICE_LOCATIONS).GetSnapshotAsync();

                (sharingLog, syncErrorMessage, var newDataList, var updatedDataList) = SyncSpecificSharedDataList(firebaseDataSnapshot, localDataDictionary);

                // Add sync error message to the sharing log
                if (!string.IsNullOrWhiteSpace(sharingLog))
                    sharingLog = $"{sharingLog}{System.Environment.NewLine}";

                // A reported sync error stops both the local additions and the upload for this
                // data type.
                if (!string.IsNullOrWhiteSpace(syncErrorMessage))
                    sharingLog += syncErrorMessage + System.Environment.NewLine;
                else
                {
                    if (newDataList.Count > 0 || updatedDataList.Count > 0)
                    {
                        foreach (var streamlinedSongData in newDataList)
                        {
                            // The JSON round trip turns each untyped new item into a
                            // FieldServiceLocation before it is added.
                            var jToken = JsonConvert.SerializeObject(streamlinedSongData);
                            FieldServiceLocation song = JsonConvert.DeserializeObject<FieldServiceLocation>(jToken);
                            _nwsDataObject.AddUpdateFieldServiceLocation(song, true);
                        }
                    }

                    // The upload needs both updated items and edit access for field service
                    // locations; otherwise the server timestamp is adopted.
                    if (updatedDataList.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.FieldServiceLocation))
                    {
                        // A fresh timestamp marks the local list as newer than the copy about to
                        // be overwritten on the server.
                        _nwsDataObject.DataTimestamps.FieldServiceLocationsTimestamp = HelperMethods.GetTimestampUtcNow;
                        timestampsUpdated.FieldServiceLocationsTimestamp = _nwsDataObject.DataTimestamps.FieldServiceLocationsTimestamp; // Update timestamp that will be updated at the end

                        // Remove any duplicates
                        var distinctLocationList = _nwsDataObject.FieldServiceLocations.GroupBy(x => x.ID).Select(x => x.First()).ToList();
                        // jsonSettings is the class-wide serializer configuration, so every data
                        // type is serialized the same way.
                        var jDocument = JsonConvert.SerializeObject(distinctLocationList, jsonSettings);

                        (var encryptionSuccessful, var encryptedData) = CompressEncryptSharedData(jDocument);

                        // If encryption fails, nothing is written and the log holds only the
                        // encryption error.
                        if (encryptionSuccessful)
                            await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_FIELD_SERVICE_LOCATIONS).SetAsync(new SharedDataDocument<string>(encryptedData));
                        else
                            sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + encryptedData;
                    }
                    else
                    {
                        // Reached when nothing was updated or the user lacks edit access, so the
                        // local copy takes the server's timestamp.
                        _nwsDataObject.DataTimestamps.FieldServiceLocationsTimestamp = serverDataTimestamp;
                    }
                }

                return sharingLog;
            }
            catch (Exception ex)
            {
                // The method name in the message shows which of the three syncs failed.
                sharingLog += System.Environment.NewLine + "SyncFieldServiceLocations Error: " + ex.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }

        /// <summary>
        /// Same sequence as the two methods above, applied to field service meetings.
        /// </summary>
        private async Task<string> SyncFieldServiceMeetings(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog = "";
            string syncErrorMessage;

            try
            {
                // As with duties, the first entry for each ID is kept so ToDictionary cannot throw
                // on duplicates.
                var localDataDictionary = _nwsDataObject.FieldServiceMeetings.GroupBy(p => p.ID)
                                        .Select(g => g.First()).ToDictionary(x => x.ID.ToString(), x => x as Object);

                // Reads the shared meetings document that the upload below overwrites as a whole.
                var firebaseDataSnapshot = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_FIELD_SERVICE_MEETINGS).GetSnapshotAsync();

                (sharingLog, syncErrorMessage, var newDataList, var updatedDataList) = SyncSpecificSharedDataList(firebaseDataSnapshot, localDataDictionary);

                // Add sync error message to the sharing log
                if (!string.IsNullOrWhiteSpace(sharingLog))
                    sharingLog = $"{sharingLog}{System.Environment.NewLine}";

                // Any reported error leaves the meetings data and timestamp untouched for this
                // pass.
                if (!string.IsNullOrWhiteSpace(syncErrorMessage))
                    sharingLog += syncErrorMessage + System.Environment.NewLine;
                else
                {
                    if (newDataList.Count > 0 || updatedDataList.Count > 0)
                    {
                        foreach (var streamlinedSongData in newDataList)
                        {
                            // Same JSON round trip as above, here producing a FieldServiceMeeting
                            // for each new item.
                            var jToken = JsonConvert.SerializeObject(streamlinedSongData);
                            FieldServiceMeeting song = JsonConvert.DeserializeObject<FieldServiceMeeting>(jToken);
                            _nwsDataObject.AddUpdateFieldServiceMeeting(song, true);
                        }
                    }

                    // Only users with edit access to field service meetings push the local list
                    // back to the server.
                    if (updatedDataList.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.FieldServiceMeeting))
                    {
                        _nwsDataObject.DataTimestamps.FieldServiceMeetingsTimestamp = HelperMethods.GetTimestampUtcNow;
                        // The caller receives the same timestamp that was set locally, so both
                        // agree.
                        timestampsUpdated.FieldServiceMeetingsTimestamp = _nwsDataObject.DataTimestamps.FieldServiceMeetingsTimestamp; // Update timestamp that will be updated at the end

                        // Remove any duplicates
                        var distinctMeetingList = _nwsDataObject.FieldServiceMeetings.GroupBy(x => x.ID).Select(x => x.First()).ToList();
                        // The deduplicated list, not the raw collection, is what gets serialized
                        // and uploaded.
                        var jDocument = JsonConvert.SerializeObject(distinctMeetingList, jsonSettings);

                        (var encryptionSuccessful, var encryptedData) = CompressEncryptSharedData(jDocument);

                        // The whole document is replaced with the newly encrypted content, not
                        // merged with it.
                        if (encryptionSuccessful)
                            await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_FIELD_SERVICE_MEETINGS).SetAsync(new SharedDataDocument<string>(encryptedData));
                        else
                            sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + encryptedData;
                    }
                    else
                    {
                        // Aligns the local meetings timestamp with the server's when no upload
                        // happens.
                        _nwsDataObject.DataTimestamps.FieldServiceMeetingsTimestamp = serverDataTimestamp;
                    }
                }

                return sharingLog;
            }
            catch (Exception ex)
            {
                // As in the other two methods, the log is returned after being written, so the
                // caller sees the failure without handling an exception.
                sharingLog += System.Environment.NewLine + "SyncFieldServiceMeetings Error: " + ex.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }
    }
}
