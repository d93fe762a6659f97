/*
 * Three parallel routines reconcile the local literature requests, persons and away periods with
 * their shared Firestore documents. Each keys the local items by their ID as a string, fetches the
 * matching document snapshot, and passes both to SyncSpecificSharedDataList. That call returns a
 * log, server errors, items the server holds newer and items deleted on the server. Without server
 * errors, the updated items are merged locally. Then, if deletions were reported and the user may
 * edit that data, the local list is re-uploaded under a fresh timestamp; otherwise the local
 * timestamp takes the server's value. Exceptions are caught, appended to the returned log and
 * written to the error log, never rethrown.
 */
using Google.Cloud.Firestore;
using MicroMvvm;
using Newtonsoft.Json;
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
    public partial class SharingConnector : ObservableObject
    {
        /// <summary>
        /// The returned string is the accumulated log. The dynamic timestampsUpdated is written
        /// only when this call re-uploads the list; serverDataTimestamp is adopted only when it
        /// does not.
        /// </summary>
        private async Task<string> SyncLiteratureRequests(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog = "", serverErrors = "";
            try
            {
                // ToDictionary throws on a repeated ID, for example two requests with ID 7. The
                // catch block then turns that into a logged error, and nothing is merged or
                // uploaded.
                Dictionary<string, object> localDataDictionary = _nwsDataObject.LiteratureRequests.ToDictionary(x => x.ID.ToString(), x => x as object);
                DocumentSnapshot sharedDataSnapshot = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_LITERATURE_REQUESTS).GetSnapshotAsync();
                (sharingLog, serverErrors, List<object> itemsServerHasUpdated, List<object> itemsDeletedOnServer) = SyncSpecificSharedDataList(sharedDataSnapshot, localDataDictionary);
                // A newline separates the helper's log from any error text appended after it.
                if (!string.IsNullOrWhiteSpace(sharingLog)) { sharingLog += Environment.NewLine; }
                // When the server reported errors, the merge, the upload and the timestamp change
                // are all skipped, so the local timestamp stays as it was.
                if (!string.IsNullOrWhiteSpace(serverErrors)) { sharingLog += serverErrors + Environment.NewLine; }
                else
                {
                    foreach (dynamic itemFromServer in itemsServerHasUpdated)
                    {
                        // The untyped server item is serialized and read back as the typed model.
                        // This converts whatever shape the helper produced into a
                        // LiteratureRequest before the merge.
                        dynamic itemServerObject = JsonConvert.SerializeObject(itemFromServer);
                        LiteratureRequest literatureRequest = JsonConvert.DeserializeObject<LiteratureRequest>(itemServerObject);
                        _nwsDataObject.AddUpdateLiteratureRequest(literatureRequest, true);
                    }
                    // The re-upload needs both at least one server-side deletion and edit access
                    // for this data type. A user without edit access, or a sync with no deletions,
                    // falls through to adopting the server timestamp.
                    if(itemsDeletedOnServer.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.LiteratureRequest))
                    {
                        // The new timestamp is set before the upload. The local data and
                        // timestampsUpdated then carry the same value, whether or not the
                        // encryption below succeeds.
                        _nwsDataObject.DataTimestamps.LiteratureRequestsTimestamp = HelperMethods.GetTimestampUtcNow;
                        timestampsUpdated.LiteratureRequestsTimestamp = _nwsDataObject.DataTimestamps.LiteratureRequestsTimestamp;
                        string encryptedJSON = "";
                        bool encryptionSuccess = false;
                        (encryptionSuccess, encryptedJSON) = CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.LiteratureRequests.GroupBy(x => x.ID).Select(x => x.First()).ToList(), jsonSettings));
                        if (encryptionSuccess)
                        {
                            // SetAsync replaces the whole document with a single data field that
                            // holds the compressed, encrypted JSON.
                            await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_LITERATURE_REQUESTS).SetAsync(new { data = encryptedJSON });
                        }
                        else
                        {
                            // This assignment replaces the log rather than appending to it. The
                            // second tuple value returned by CompressEncryptSharedData is shown
                            // after the message.
                            sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + encryptedJSON;
                        }
                    }
                    else
                    {
                        // Since none of the data was updated on the shared timestamps, we update to the server data's timestamp to keep in sync
                        _nwsDataObject.DataTimestamps.LiteratureRequestsTimestamp = serverDataTimestamp;
                    }
                }
                // An empty string here means the helper logged nothing and no error occurred.
                return sharingLog;
            }
            catch (Exception ex) 
            {
                // The partial log gathered so far is kept, with the exception text after it, so
                // both the error log and the caller see it.
                sharingLog += Environment.NewLine + "SyncLiteratureRequests Error: " + ex.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }

        private async Task<string> SyncPersons(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog = "", serverErrors = "";
            try
            {
                // Filling the dictionary through the indexer lets a repeated ID overwrite the
                // earlier entry, so the last person wins. The other two routines throw on a
                // repeated ID instead.
                Dictionary<string, object> localDataDictionary = new();
                foreach (Person person in _nwsDataObject.Persons)
                {
                    string personID = person.ID.ToString();
                    localDataDictionary[personID] = person;
                }
                DocumentSnapshot sharedDataSnapshot = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_PERSONS).GetSnapshotAsync();
                (sharingLog, serverErrors, List<object> itemsServerHasUpdated, List<object> itemsDeletedOnServer) = SyncSpecificSharedDataList(sharedDataSnapshot, localDataDictionary);
                if (!string.IsNullOrWhiteSpace(sharingLog)) { sharingLog += Environment.NewLine; }
                if (!string.IsNullOrWhiteSpace(serverErrors)) { sharingLog += serverErrors + Environment.NewLine; }
                else
                {
                    foreach (dynamic itemFromServer in itemsServerHasUpdated)
                    {
                        dynamic itemServerObject = JsonConvert.SerializeObject(itemFromServer);
                        Person person = JsonConvert.DeserializeObject<Person>(itemServerObject);
                        // Only persons whose CongregationID matches the current congregation's ID
                        // are merged. Any others from the shared document are skipped without a
                        // log entry.
                        if(person.CongregationID == _nwsDataObject.Congregation.ID)
                        {
                            _nwsDataObject.AddUpdatePerson(person, true);
                        }
                    }
                    // The condition is the same as for literature requests, checked against the
                    // Person sharing permission.
                    if(itemsDeletedOnServer.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.Person))
                    {
                        _nwsDataObject.DataTimestamps.PersonsTimestamp = HelperMethods.GetTimestampUtcNow;
                        timestampsUpdated.PersonsTimestamp = _nwsDataObject.DataTimestamps.PersonsTimestamp;
                        string encryptedJSON = "";
                        bool encryptionSuccess = false;
                        (encryptionSuccess, encryptedJSON) = CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.Persons.GroupBy(x => x.ID).Select(x => x.First()).ToList(), jsonSettings));
                        if (encryptionSuccess)
                        {
                            await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_PERSONS).SetAsync(new { data = encryptedJSON });
                        }
                        else
                        {
                            // This replaces the earlier log text, as in the literature request
                            // routine.
                            sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + encryptedJSON;
                        }
                    } 
                    else
                    {
                        // Since none of the data was updated on the shared timestamps, we update to the server data's timestamp to keep in sync
                        _nwsDataObject.DataTimestamps.PersonsTimestamp = serverDataTimestamp;
                    }
                }
                return sharingLog;
            } catch (Exception ex) 
            {
                // The method name in the message tells which of the three routines failed when
                // reading the shared error log.
                sharingLog += Environment.NewLine + "SyncPersons Error: " + ex.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }

        private async Task<string> SyncAwayPeriods(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog = "", serverErrors = "";
            try
            {
                // As with literature requests, a repeated away-period ID makes ToDictionary throw,
                // and the catch block turns it into a logged error.
                Dictionary<string, object> localDataDictionary = _nwsDataObject.AwayPeriods.ToDictionary(x => x.ID.ToString(), x => x as object);
                // Away periods are stored under the shared unavailable-periods document. The same
                // key is used again for the upload below.
                DocumentSnapshot sharedDataSnapshot = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_UNAVAILABLE_PERIODS).GetSnapshotAsync();
                (sharingLog, serverErrors, List<object> itemsServerHasUpdated, List<object> itemsDeletedOnServer) = SyncSpecificSharedDataList(sharedDataSnapshot, localDataDictionary);
                if (!string.IsNullOrWhiteSpace(sharingLog)) { sharingLog += Environment.NewLine; }
                if (!string.IsNullOrWhiteSpace(serverErrors)) { sharingLog += serverErrors + Environment.NewLine; }
                else
                {
                    foreach (dynamic itemFromServer in itemsServerHasUpdated)
                    {
                        dynamic itemServerObject = JsonConvert.SerializeObject(itemFromServer);
                        // Each server item is converted to an AwayPeriod through a JSON round trip
                        // before the merge.
                        AwayPeriod awayPeriod = JsonConvert.DeserializeObject<AwayPeriod>(itemServerObject);
                        _nwsDataObject.AddUpdateAwayPeriod(awayPeriod, true);
                    }
                    // The re-upload is gated on deletions and on edit access for the AwayPeriod
                    // sharing type.
                    if(itemsDeletedOnServer.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.AwayPeriod))
                    {
                        _nwsDataObject.DataTimestamps.AwayPeriodsTimestamp = HelperMethods.GetTimestampUtcNow;
                        timestampsUpdated.AwayPeriodsTimestamp = _nwsDataObject.DataTimestamps.AwayPeriodsTimestamp;
                        string encryptedJSON = "";
                        bool encryptionSuccess = false;
                        (encryptionSuccess, encryptedJSON) = CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.AwayPeriods.GroupBy(x => x.ID).Select(x => x.First()).ToList(), jsonSettings));
                        if (encryptionSuccess)
                        {
                            await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_UNAVAILABLE_PERIODS).SetAsync(new { data = encryptedJSON });
                        }
                        else
                        {
                            sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + encryptedJSON;
                        }
                    }
                    else
                    {
                        // Since none of the data was updated on the shared timestamps, we update to the server data's timestamp to keep in sync
                        _nwsDataObject.DataTimestamps.AwayPeriodsTimestamp = serverDataTimestamp;
                    }
                }
                return sharingLog;
            }
            catch (Exception ex) 
            {
                // The partial log is kept, with the exception text after it, and written to the
                // error log before returning.
                sharingLog += Environment.NewLine + "SyncAwayPeriods Error: " + ex.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }

    }
}
