/*
 * Reconciles three local lists (public speaker requests, meeting attendance records and
 * non-inbuilt literature items) with matching documents in a shared collection. Each method builds
 * an ID-keyed dictionary of local items, reads the list's document snapshot and lets
 * SyncSpecificSharedDataList work out which items to add locally and which removals are pending.
 * Incoming items are merged into the local data object. When removals are pending and the user has
 * edit access, the whole local list is compressed, encrypted and written back, and the local
 * timestamp moves to now; otherwise the local timestamp takes the server's value. Each method
 * returns log text rather than throwing.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;

namespace NWS_Desktop.DataConnection
{
    public partial class SharingConnector : ObservableObject
    {
        /// <summary>
        /// Returns the accumulated log text; timestampsUpdated is dynamic, and its
        /// PublicSpeakerRequestsTimestamp is assigned only on the upload path, so the caller can
        /// tell which lists were written.
        /// </summary>
        private async Task<string> SyncPublicSpeakerRequests(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog = "", sharingError = "";
            try
            {
                // Keys are IDs as strings and values are boxed to object so the shared comparison
                // routine can handle any model type; two local requests with the same ID make
                // ToDictionary throw, which ends in the catch below and comes back as log text.
                var localDataDictionary = _nwsDataObject.PublicSpeakerRequests.ToDictionary(x => x.ID.ToString(), x => (object)x);

                // The null-forgiving operator assumes the collection reference was set before any
                // sync runs; a null reference would throw and be caught below.
                var snapshot = await _sharedDataCollectionReference!.Document(ProgramConstants.CONGREGATION_SHARING_PUBLIC_SPEAKER_REQUESTS).GetSnapshotAsync();
                (sharingLog, sharingError, var dataToAdd, var dataToRemove) = SyncSpecificSharedDataList(snapshot, localDataDictionary);

                if (!string.IsNullOrWhiteSpace(sharingLog))
                    sharingLog += sharingLog + Environment.NewLine;

                // When the comparison reports an error, nothing is merged, uploaded or
                // re-timestamped, so the local timestamp keeps its old value.
                if (!string.IsNullOrWhiteSpace(sharingError))
                    sharingLog += sharingError + Environment.NewLine;
                else
                {
                    foreach (var item in dataToAdd)
                    {
                        // The comparison yields untyped items, so each one is serialized and
                        // deserialized again to turn it into a PublicSpeakerRequest before
                        // merging.
                        var dataItem = JsonConvert.DeserializeObject<PublicSpeakerRequest>(JsonConvert.SerializeObject(item));
                        _nwsDataObject.AddUpdatePublicSpeakerRequest(dataItem!, true);
                    }


                    // An upload needs both pending removals and edit rights; if either is missing,
                    // the merged local list stays as it is and its timestamp is set to
                    // serverDataTimestamp.
                    if (dataToRemove.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, Enums.DataTypes.PublicSpeakerRequest))
                    {
                        _nwsDataObject.DataTimestamps.PublicSpeakerRequestsTimestamp = HelperMethods.GetTimestampUtcNow;
                        // The same value stored locally is copied into timestampsUpdated so the
                        // caller can pass it on unchanged.
                        timestampsUpdated.PublicSpeakerRequestsTimestamp = _nwsDataObject.DataTimestamps.PublicSpeakerRequestsTimestamp;


                        // The upload below keeps the first request for each ID, so two entries
                        // with ID 7 upload only the earlier one in list order; if encryption
                        // fails, sharedData is appended to the log message in place of an upload.
                        var encryptionSuccessful = false;
                        var sharedData = "";

                        (encryptionSuccessful, sharedData) = CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.PublicSpeakerRequests.GroupBy(x => x.ID).Select(x => x.First()).ToList(), jsonSettings));
                        // The shared document is replaced wholesale by an object with a single
                        // data field holding the encrypted string.
                        if (encryptionSuccessful)
                            await _sharedDataCollectionReference!.Document(ProgramConstants.CONGREGATION_SHARING_PUBLIC_SPEAKER_REQUESTS).SetAsync(new { data = sharedData });
                        else
                            sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + sharedData;
                    }
                    else
                        _nwsDataObject.DataTimestamps.PublicSpeakerRequestsTimestamp = serverDataTimestamp;
                }

                return sharingLog;
            }
            catch (Exception e)
            {
                // The method name prefixes the exception text so a combined log shows which list
                // failed; the text is written to the error log and returned, not rethrown.
                sharingLog += Environment.NewLine + "SyncPublicSpeakerRequests Error: " + e.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }

        /// <summary>
        /// Same flow as SyncPublicSpeakerRequests, using the attendance document, access check and
        /// timestamp fields.
        /// </summary>
        private async Task<string> SyncMeetingAttendanceRecords(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog = "", sharingError = "";
            try
            {
                // Duplicate record IDs make ToDictionary throw, and the caught exception is
                // returned as log text.
                var localDataDictionary = _nwsDataObject.MeetingAttendanceRecords.ToDictionary(x => x.ID.ToString(), x => (object)x);

                var snapshot = await _sharedDataCollectionReference!.Document(ProgramConstants.CONGREGATION_SHARING_MEETING_ATTENDANCE_RECORDS).GetSnapshotAsync();
                (sharingLog, sharingError, var dataToAdd, var dataToRemove) = SyncSpecificSharedDataList(snapshot, localDataDictionary);

                if (!string.IsNullOrWhiteSpace(sharingLog))
                    sharingLog += sharingLog + Environment.NewLine;

                if (!string.IsNullOrWhiteSpace(sharingError))
                    sharingLog += sharingError + Environment.NewLine;
                else
                {
                    foreach (var item in dataToAdd)
                    {
                        // Each untyped item from the comparison goes through a JSON round trip to
                        // become a MeetingAttendanceRecord.
                        var dataItem = JsonConvert.DeserializeObject<MeetingAttendanceRecord>(JsonConvert.SerializeObject(item));
                        _nwsDataObject.AddUpdateMeetingAttendanceRecord(dataItem!, true);
                    }


                    if (dataToRemove.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, Enums.DataTypes.MeetingAttendanceRecord))
                    {
                        _nwsDataObject.DataTimestamps.MeetingAttendanceRecordsTimestamp = HelperMethods.GetTimestampUtcNow;
                        timestampsUpdated.MeetingAttendanceRecordsTimestamp = _nwsDataObject.DataTimestamps.MeetingAttendanceRecordsTimestamp;


                        var encryptionSuccessful = false;
                        var sharedData = "";

                        (encryptionSuccessful, sharedData) = CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.MeetingAttendanceRecords.GroupBy(x => x.ID).Select(x => x.First()).ToList(), jsonSettings));
                        if (encryptionSuccessful)
                            await _sharedDataCollectionReference!.Document(ProgramConstants.CONGREGATION_SHARING_MEETING_ATTENDANCE_RECORDS).SetAsync(new { data = sharedData });
                        else
                            sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + sharedData;
                    }
                    else
                        _nwsDataObject.DataTimestamps.MeetingAttendanceRecordsTimestamp = serverDataTimestamp;
                }

                return sharingLog;
            }
            catch (Exception e)
            {
                sharingLog += Environment.NewLine + "SyncMeetingAttendanceRecords Error: " + e.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }

        /// <summary>
        /// Same flow as the other two methods, applied to literature items.
        /// </summary>
        private async Task<string> SyncLiteratureItems(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog = "", sharingError = "";
            try
            {
                // Inbuilt items are filtered out before comparison, so only user-added literature
                // is matched against the shared list.
                var localDataDictionary = _nwsDataObject.LiteratureItems.Where(x => !x.Inbuilt).ToDictionary(x => x.ID.ToString(), x => (object)x);

                var snapshot = await _sharedDataCollectionReference!.Document(ProgramConstants.CONGREGATION_SHARING_LITERATURE_ITEMS).GetSnapshotAsync();
                (sharingLog, sharingError, var dataToAdd, var dataToRemove) = SyncSpecificSharedDataList(snapshot, localDataDictionary);

                if (!string.IsNullOrWhiteSpace(sharingLog))
                    sharingLog += sharingLog + Environment.NewLine;

                if (!string.IsNullOrWhiteSpace(sharingError))
                    sharingLog += sharingError + Environment.NewLine;
                else
                {
                    foreach (var item in dataToAdd)
                    {
                        // Each untyped incoming item is converted to a LiteratureItem by the same
                        // JSON round trip.
                        var dataItem = JsonConvert.DeserializeObject<LiteratureItem>(JsonConvert.SerializeObject(item));
                        _nwsDataObject.AddUpdateLiteratureItem(dataItem!, true);
                    }


                    if (dataToRemove.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, Enums.DataTypes.LiteratureItem))
                    {
                        _nwsDataObject.DataTimestamps.LiteratureItemsTimestamp = HelperMethods.GetTimestampUtcNow;
                        timestampsUpdated.LiteratureItemsTimestamp = _nwsDataObject.DataTimestamps.LiteratureItemsTimestamp;


                        var encryptionSuccessful = false;
                        var sharedData = "";

                        (encryptionSuccessful, sharedData) = CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.LiteratureItems.GroupBy(x => x.ID).Select(x => x.First()).ToList(), jsonSettings));
                        if (encryptionSuccessful)
                            await _sharedDataCollectionReference!.Document(ProgramConstants.CONGREGATION_SHARING_LITERATURE_ITEMS).SetAsync(new { data = sharedData });
                        else
                            sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + sharedData;
                    }
                    else
                        _nwsDataObject.DataTimestamps.LiteratureItemsTimestamp = serverDataTimestamp;
                }

                return sharingLog;
            }
            catch (Exception e)
            {
                // The exception text is appended after any log already gathered, written to the
                // error log and returned as the result.
                sharingLog += Environment.NewLine + "SyncLiteratureItems Error: " + e.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }
    }
}
