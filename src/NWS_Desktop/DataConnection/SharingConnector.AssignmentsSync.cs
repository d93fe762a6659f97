/*
 * Synchronizes three categories of assignments (public talk, weekend and field service) between
 * the local data object and one Firestore document per category in the shared collection. Each
 * method filters local assignments by type, reads its document, and passes both to
 * SyncSpecificSharedDataList, which returns a log, an error and two dictionaries. Entries of the
 * third dictionary are merged into local data first. Then, if the fourth is non-empty and the user
 * has edit access, the whole filtered category is compressed, encrypted and written back as one
 * "data" field. All three methods use _nwsDataObject, _sharedDataCollectionReference and
 * jsonSettings, and report problems through the returned string instead of throwing.
 */
using Google.Cloud.Firestore;
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace NWS_Desktop.DataConnection
{
    public partial class SharingConnector : ObservableObject
    {
        /// <summary>
        /// Returns the accumulated log text, which is empty when nothing was reported.
        /// timestampsUpdated is dynamic, so setting AssignmentsPTTimestamp on it is bound at run
        /// time and relies on the caller's object accepting that member.
        /// </summary>
        private async Task<string> SyncAssignmentsPT(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog = "", error;
            try
            {
                // Keys are the ID as a string, and values are boxed as object to match the
                // dictionary type SyncSpecificSharedDataList takes. ToDictionary throws on a
                // duplicate ID, and that exception is handled by the catch block below.
                var localDataDictionary = _nwsDataObject.Assignments
                    .Where(x => Helpers.HelperMethods.IsAssignmentPublicTalk(x.Type))
                    .ToDictionary(x => x.ID.ToString(), x => (object)x);

                var docSnapshot = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_ASSIGNMENTS_PUBLIC_TALK).GetSnapshotAsync();
                // As used below, Item1 is log text, Item2 is an error message, Item3 holds the
                // entries to apply locally, and Item4 holds the entries whose count decides
                // whether a cloud write happens.
                var tuple = SyncSpecificSharedDataList(docSnapshot, localDataDictionary);

                sharingLog = tuple.Item1;
                error = tuple.Item2;
                var uploadSharedDataDictionary = tuple.Item3;
                var downloadSharedDataDictionary = tuple.Item4;

                if (!string.IsNullOrWhiteSpace(sharingLog)) { sharingLog += sharingLog + Environment.NewLine; }
                // A non-empty error returns before any local or cloud change, so neither side is
                // modified.
                if (!string.IsNullOrWhiteSpace(error)) { sharingLog += error + Environment.NewLine; return sharingLog; }

                // First update local database from cloud
                foreach (var item in uploadSharedDataDictionary)
                {
                    // Each entry makes a round trip through JSON to turn the untyped value into an
                    // Assignment. Every item is passed to AddUpdateAssignment with true as the
                    // second argument.
                    var jsonString = JsonConvert.SerializeObject(item);
                    var assignment = JsonConvert.DeserializeObject<Assignment>(jsonString);
                    _nwsDataObject.AddUpdateAssignment(assignment, true);
                }

                // Then update the cloud with local data
                if (downloadSharedDataDictionary.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.AssignmentPublicTalk))
                {
                    // The local timestamp is set to now and copied into timestampsUpdated, so the
                    // caller receives the value used for this push.
                    _nwsDataObject.DataTimestamps.AssignmentsPTTimestamp = Helpers.HelperMethods.GetTimestampUtcNow;
                    timestampsUpdated.AssignmentsPTTimestamp = _nwsDataObject.DataTimestamps.AssignmentsPTTimestamp;
                    // The full filtered list is sent, not only the changed items. GroupBy on ID
                    // with First keeps one assignment per ID, so two entries with ID 7 are
                    // uploaded as one, the earlier in list order.
                    var compressionResult = CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.Assignments
                    .Where(x => Helpers.HelperMethods.IsAssignmentPublicTalk(x.Type))
                    .GroupBy(x => x.ID)
                    .Select(x => x.First())
                    .ToList(), jsonSettings));

                    // SetAsync replaces the whole document with a single data field that holds the
                    // compressed, encrypted text. If compression fails, the result text goes into
                    // the log and nothing is written.
                    if (compressionResult.Success) { await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_ASSIGNMENTS_PUBLIC_TALK).SetAsync(new { data = compressionResult.CompressedSharedData }); }
                    else { sharingLog = $"{_nwsDataObject.ProgramUI.DataCouldNotBeEncrypted}: {compressionResult.CompressedSharedData}"; }
                }
                else
                {
                    // When there is nothing to push or the user has no edit rights, the local
                    // timestamp takes the server value passed in.
                    _nwsDataObject.DataTimestamps.AssignmentsPTTimestamp = serverDataTimestamp;
                }

                return sharingLog;
            }
            catch (Exception e)
            {
                // Any exception, including one from Firestore or JSON handling, is written to the
                // error log and returned as text rather than rethrown.
                sharingLog += Environment.NewLine + "SyncAssignmentsPT Error: " + e.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }

        /// <summary>
        /// Follows the same flow as SyncAssignmentsPT, restricted to weekend assignments, with
        /// their own Firestore document, the AssignmentWeekend access check and the
        /// AssignmentsWeekendTimestamp field.
        /// </summary>
        private async Task<string> SyncAssignmentsWeekend(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog = "", error;
            try
            {
                // Only assignments accepted by IsAssignmentWeekend take part, and other types are
                // left alone by this method.
                var localDataDictionary = _nwsDataObject.Assignments
                    .Where(x => Helpers.HelperMethods.IsAssignmentWeekend(x.Type))
                    .ToDictionary(x => x.ID.ToString(), x => (object)x);

                var docSnapshot = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_ASSIGNMENTS_WEEKEND).GetSnapshotAsync();
                var tuple = SyncSpecificSharedDataList(docSnapshot, localDataDictionary);

                sharingLog = tuple.Item1;
                error = tuple.Item2;
                var uploadSharedDataDictionary = tuple.Item3;
                var downloadSharedDataDictionary = tuple.Item4;

                if (!string.IsNullOrWhiteSpace(sharingLog)) { sharingLog += sharingLog + Environment.NewLine; }
                if (!string.IsNullOrWhiteSpace(error)) { sharingLog += error + Environment.NewLine; return sharingLog; }

                // First update local database from cloud
                foreach (var item in uploadSharedDataDictionary)
                {
                    var jsonString = JsonConvert.SerializeObject(item);
                    var assignment = JsonConvert.DeserializeObject<Assignment>(jsonString);
                    // This runs before the upload step, which reads its list from
                    // _nwsDataObject.Assignments afterward.
                    _nwsDataObject.AddUpdateAssignment(assignment, true);
                }

                // Then update the cloud with local data
                if (downloadSharedDataDictionary.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.AssignmentWeekend))
                {
                    // The new timestamp is set even though the write below may still not happen if
                    // compression fails.
                    _nwsDataObject.DataTimestamps.AssignmentsWeekendTimestamp = Helpers.HelperMethods.GetTimestampUtcNow;
                    timestampsUpdated.AssignmentsWeekendTimestamp = _nwsDataObject.DataTimestamps.AssignmentsWeekendTimestamp;
                    var compressionResult = CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.Assignments
                    .Where(x => Helpers.HelperMethods.IsAssignmentWeekend(x.Type))
                    .GroupBy(x => x.ID)
                    .Select(x => x.First())
                    .ToList(), jsonSettings));

                    // The write goes to the weekend document only, so the other two categories'
                    // documents are untouched.
                    if (compressionResult.Success) { await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_ASSIGNMENTS_WEEKEND).SetAsync(new { data = compressionResult.CompressedSharedData }); }
                    else { sharingLog = $"{_nwsDataObject.ProgramUI.DataCouldNotBeEncrypted}: {compressionResult.CompressedSharedData}"; }
                }
                else
                {
                    // The value adopted is the serverDataTimestamp argument, not a value read from
                    // the snapshot.
                    _nwsDataObject.DataTimestamps.AssignmentsWeekendTimestamp = serverDataTimestamp;
                }

                return sharingLog;
            }
            catch (Exception e)
            {
                // The method name in the message identifies which category failed in the shared
                // error log.
                sharingLog += Environment.NewLine + "SyncAssignmentsWeekend Error: " + e.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }

        /// <summary>
        /// The field service variant works the same way, using IsAssignmentFieldService, its own
        /// document, the AssignmentFieldService access check and the
        /// AssignmentsFieldServiceTimestamp field.
        /// </summary>
        private async Task<string> SyncAssignmentsFieldService(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog = "", error;
            try
            {
                // The key is ID.ToString(), so the IDs in the shared data are compared as strings.
                var localDataDictionary = _nwsDataObject.Assignments
                    .Where(x => Helpers.HelperMethods.IsAssignmentFieldService(x.Type))
                    .ToDictionary(x => x.ID.ToString(), x => (object)x);

                var docSnapshot = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_ASSIGNMENTS_FIELD_SERVICE).GetSnapshotAsync();
                var tuple = SyncSpecificSharedDataList(docSnapshot, localDataDictionary);

                sharingLog = tuple.Item1;
                error = tuple.Item2;
                var uploadSharedDataDictionary = tuple.Item3;
                var downloadSharedDataDictionary = tuple.Item4;

                if (!string.IsNullOrWhiteSpace(sharingLog)) { sharingLog += sharingLog + Environment.NewLine; }
                if (!string.IsNullOrWhiteSpace(error)) { sharingLog += error + Environment.NewLine; return sharingLog; }

                // First update local database from cloud
                foreach (var item in uploadSharedDataDictionary)
                {
                    var jsonString = JsonConvert.SerializeObject(item);
                    var assignment = JsonConvert.DeserializeObject<Assignment>(jsonString);
                    // Local merging happens even when the user lacks edit access, because the
                    // access check guards only the cloud write.
                    _nwsDataObject.AddUpdateAssignment(assignment, true);
                }

                // Then update the cloud with local data
                if (downloadSharedDataDictionary.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.AssignmentFieldService))
                {
                    // Only the field service member of timestampsUpdated is set here, so a caller
                    // can tell which categories this run pushed.
                    _nwsDataObject.DataTimestamps.AssignmentsFieldServiceTimestamp = Helpers.HelperMethods.GetTimestampUtcNow;
                    timestampsUpdated.AssignmentsFieldServiceTimestamp = _nwsDataObject.DataTimestamps.AssignmentsFieldServiceTimestamp;
                    var compressionResult = CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.Assignments
                    .Where(x => Helpers.HelperMethods.IsAssignmentFieldService(x.Type))
                    .GroupBy(x => x.ID)
                    .Select(x => x.First())
                    .ToList(), jsonSettings));

                    // The payload is an anonymous object with one property, data, so it becomes a
                    // document with a single field.
                    if (compressionResult.Success) { await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_ASSIGNMENTS_FIELD_SERVICE).SetAsync(new { data = compressionResult.CompressedSharedData }); }
                    else { sharingLog = $"{_nwsDataObject.ProgramUI.DataCouldNotBeEncrypted}: {compressionResult.CompressedSharedData}"; }
                }
                else
                {
                    // This branch also runs when Item4 is empty, so a sync that finds no local
                    // changes still refreshes the timestamp.
                    _nwsDataObject.DataTimestamps.AssignmentsFieldServiceTimestamp = serverDataTimestamp;
                }

                return sharingLog;
            }
            catch (Exception e)
            {
                // The log gathered before the failure is kept, and the error text is appended
                // after a line break.
                sharingLog += Environment.NewLine + "SyncAssignmentsFieldService Error: " + e.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }
    }
}
