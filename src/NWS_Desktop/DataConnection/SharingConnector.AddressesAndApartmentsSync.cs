/*
 * Synchronizes two shared data groups with a Firestore document each: territory addresses whose
 * IDs are in group 3 and address apartments whose IDs are in group 1. Each method builds a
 * dictionary of its local group and passes it, with the fetched document snapshot, to
 * SyncSpecificSharedDataList, which returns a log, an error message, server items to apply and
 * local items to push. Server items are merged into _nwsDataObject first; then, if there is
 * anything to push and the user has edit access, the whole group is re-encrypted and uploaded
 * under a fresh timestamp. Otherwise the local timestamp takes the server's value. Errors are
 * returned as log text, not thrown.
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
        /// serverDataTimestamp is applied locally only when nothing is uploaded; timestampsUpdated
        /// receives TerritoryAddresses3Timestamp only when an upload is attempted, so the caller
        /// can tell which groups changed.
        /// </summary>
        private async Task<string> SyncTerritoryAddresses3(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog = string.Empty;
            string decryptionError = string.Empty;

            try
            {
                // Keys are the IDs as strings; a duplicate ID makes ToDictionary throw, which the
                // catch below turns into a logged error string.
                Dictionary<string, dynamic> localDataDictionary = _nwsDataObject.TerritoryAddresses
                    .Where(x => HelperMethods.IsIDInGroup(x.ID, 3))
                    .ToDictionary(x => x.ID.ToString(), x => (dynamic)x);

                DocumentSnapshot serverDataSnapshot = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_TERRITORY_ADDRESSES3).GetSnapshotAsync();
                var result = SyncSpecificSharedDataList(serverDataSnapshot, localDataDictionary);
                sharingLog = result.sharingLog;
                decryptionError = result.errorMessage;
                List<dynamic> serverDataList = result.addOrReplaceServerDataList;
                List<dynamic> serverAdditionsList = result.addOrReplaceLocalDataList;

                // The newline keeps whatever is appended next on its own line.
                if (!string.IsNullOrWhiteSpace(sharingLog))
                {
                    sharingLog += Environment.NewLine;
                }

                // A decryption error skips merging and uploading alike and leaves the stored
                // timestamp untouched.
                if (!string.IsNullOrWhiteSpace(decryptionError))
                {
                    sharingLog += decryptionError + Environment.NewLine;
                }
                else
                {
                    // Round-tripping through JSON turns each dynamic server item into a typed
                    // TerritoryAddress before it is merged locally.
                    foreach (dynamic serverDataItem in serverDataList)
                    {
                        string serverDataString = JsonConvert.SerializeObject(serverDataItem);
                        TerritoryAddress serverData = JsonConvert.DeserializeObject<TerritoryAddress>(serverDataString);
                        _nwsDataObject.AddUpdateTerritoryAddress(serverData, true, false);
                    }

                    // A user without edit access never writes to the server, even when local items
                    // differ; such a user falls through to adopting the server timestamp.
                    if (serverAdditionsList.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.TerritoryAddress3))
                    {
                        // The new timestamp is set before encryption, and it is also passed back
                        // through timestampsUpdated.
                        _nwsDataObject.DataTimestamps.TerritoryAddresses3Timestamp = HelperMethods.GetTimestampUtcNow;
                        timestampsUpdated.TerritoryAddresses3Timestamp = _nwsDataObject.DataTimestamps.TerritoryAddresses3Timestamp;

                        // The full group, including the server items merged just above, is
                        // serialized, keeping the first item per ID so the document holds one
                        // entry for each ID.
                        List<TerritoryAddress> deletedTerritoryAddress = _nwsDataObject.TerritoryAddresses.Where(x => HelperMethods.IsIDInGroup(x.ID, 3)).GroupBy(x => x.ID).Select(x => x.First()).ToList();
                        // Item1 is the success flag; Item2 is the base64 payload on success and
                        // the failure text otherwise.
                        var encryptedData = CompressEncryptSharedData(JsonConvert.SerializeObject(deletedTerritoryAddress, jsonSettings));
                        bool success = encryptedData.Item1;
                        string base64EncodedEncryptedData = encryptedData.Item2;

                        if (success)
                        {
                            // SetAsync replaces the whole document with a single data field
                            // holding the payload.
                            await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_TERRITORY_ADDRESSES3).SetAsync(new { data = base64EncodedEncryptedData });
                        }
                        else
                        {
                            // This assignment replaces, rather than appends to, any log text
                            // gathered so far.
                            sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + base64EncodedEncryptedData;
                        }
                    }
                    else
                    {
                        // Adopting the server timestamp marks the local copy as current with the
                        // server.
                        _nwsDataObject.DataTimestamps.TerritoryAddresses3Timestamp = serverDataTimestamp;
                    }
                }

                return sharingLog;
            }
            catch (Exception ex)
            {
                // The exception text is appended after any earlier log text, written to the error
                // log and returned to the caller.
                sharingLog = sharingLog + Environment.NewLine + "SyncTerritoryAddresses3 Error: " + ex.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }

        /// <summary>
        /// Same flow as SyncTerritoryAddresses3, applied to apartment items in ID group 1 with
        /// their own document, timestamp field and access type.
        /// </summary>
        private async Task<string> SyncTerritoryAddressApartments1(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog = string.Empty;
            string decryptionError = string.Empty;

            try
            {
                // As above, a duplicate apartment ID would throw here and end up in the returned
                // log.
                Dictionary<string, dynamic> localDataDictionary = _nwsDataObject.TerritoryAddressApartments
                    .Where(x => HelperMethods.IsIDInGroup(x.ID, 1))
                    .ToDictionary(x => x.ID.ToString(), x => (dynamic)x);

                DocumentSnapshot serverDataSnapshot = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_TERRITORY_ADDRESS_APARTMENTS1).GetSnapshotAsync();
                var result = SyncSpecificSharedDataList(serverDataSnapshot, localDataDictionary);
                sharingLog = result.sharingLog;
                decryptionError = result.errorMessage;
                List<dynamic> serverDataList = result.addOrReplaceServerDataList;
                List<dynamic> serverAdditionsList = result.addOrReplaceLocalDataList;

                if (!string.IsNullOrWhiteSpace(sharingLog))
                {
                    sharingLog += Environment.NewLine;
                }

                if (!string.IsNullOrWhiteSpace(decryptionError))
                {
                    sharingLog += decryptionError + Environment.NewLine;
                }
                else
                {
                    foreach (dynamic serverDataItem in serverDataList)
                    {
                        string serverDataString = JsonConvert.SerializeObject(serverDataItem);
                        TerritoryAddressApartment serverData = JsonConvert.DeserializeObject<TerritoryAddressApartment>(serverDataString);
                        // Each server item is handed to UpdateApartments as a one-element
                        // collection.
                        _nwsDataObject.UpdateApartments([serverData]);
                    }

                    // Pushing requires both pending local items and edit access to
                    // TerritoryAddressApartment1.
                    if (serverAdditionsList.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.TerritoryAddressApartment1))
                    {
                        _nwsDataObject.DataTimestamps.TerritoryAddressApartments1Timestamp = HelperMethods.GetTimestampUtcNow;
                        timestampsUpdated.TerritoryAddressApartments1Timestamp = _nwsDataObject.DataTimestamps.TerritoryAddressApartments1Timestamp;

                        // One apartment per ID is kept, taking the first, before the group is
                        // serialized and encrypted.
                        List<TerritoryAddressApartment> deletedTerritoryAddressApartment = _nwsDataObject.TerritoryAddressApartments.Where(x => HelperMethods.IsIDInGroup(x.ID, 1)).ToList().GroupBy(x => x.ID).Select(x => x.First()).ToList();
                        var encryptedData = CompressEncryptSharedData(JsonConvert.SerializeObject(deletedTerritoryAddressApartment, jsonSettings));
                        bool success = encryptedData.Item1;
                        string base64EncodedEncryptedData = encryptedData.Item2;

                        if (success)
                        {
                            // The upload overwrites the apartments document with the new encrypted
                            // payload.
                            await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_TERRITORY_ADDRESS_APARTMENTS1).SetAsync(new { data = base64EncodedEncryptedData });
                        }
                        else
                        {
                            sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + base64EncodedEncryptedData;
                        }
                    }
                    else
                    {
                        // Without an upload, the local apartments timestamp is aligned with the
                        // server's.
                        _nwsDataObject.DataTimestamps.TerritoryAddressApartments1Timestamp = serverDataTimestamp;
                    }
                }

                return sharingLog;
            }
            catch (Exception ex)
            {
                // The method name in the message tells the two sync paths apart in the error log.
                sharingLog = sharingLog + Environment.NewLine + "SyncTerritoryAddressApartments1 Error: " + ex.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }
    }
}
