/*
 * Syncs three groups of shared congregation data with their own Firestore documents: territories
 * in group 3, and territory addresses in groups 1 and 2. Each method keys its local records by ID,
 * reads one shared document, and passes both to SyncSpecificSharedDataList, which returns a log,
 * errors, items to add locally and items needing an update. The addToLocal items are merged into
 * _nwsDataObject. If any item needs an update and the user has edit access, the whole group is
 * compressed, encrypted and written back under a fresh timestamp; otherwise the local timestamp
 * takes the server's value. Each method reports by returning a text log and never rethrows.
 */
using Google.Api.Gax.Grpc;
using Google.Cloud.Firestore;
using Ionic.Zlib;
using MicroMvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Http;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.Models;
using System.Windows;
using NWS_Desktop.ViewModels;
using System.Net;
using System.Net.Http.Headers;
using System.Security.Policy;
using static System.Net.WebRequestMethods;
using NWS_Desktop.Helpers;
using System.Windows.Ink;
using Flurl;
using Flurl.Http;
using ImageResizer;
using Newtonsoft.Json;
using System.Data;
using System.IO.Compression;
using Ionic.Zip;
using GongSolutions.Wpf.DragDrop.Utilities;
using System.Windows.Controls;
using Google.Protobuf;
using Newtonsoft.Json.Linq;

namespace NWS_Desktop.DataConnection

{
    public partial class SharingConnector : ObservableObject
    {
        #region // Territories3

        /// <summary>
        /// Returns a log string that stays empty when nothing was reported. serverDataTimestamp is
        /// the value adopted locally when no upload happens. timestampsUpdated is a dynamic object
        /// from the caller that receives the new timestamp when an upload happens.
        /// </summary>
        private async Task<string> SyncTerritories3(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog = string.Empty;
            string errors = string.Empty;

            try
            {
                // Only territories whose ID the helper places in group 3 take part. ToDictionary
                // throws on a duplicate ID, which ends in the catch block below, so nothing is
                // merged or uploaded.
                Dictionary<string, object> localDataDictionary = _nwsDataObject.Territories
                    .Where(x => HelperMethods.IsIDInGroup(x.ID, 3))
                    .ToDictionary(x => x.ID.ToString(), x => (object)x);

                // Reads the whole shared document for this group in one call; the comparison
                // itself is done by SyncSpecificSharedDataList.
                DocumentSnapshot sharedDataList = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_TERRITORIES3).GetSnapshotAsync();

                (sharingLog, errors, List<object> addToLocal, List<object> needUpdate) = SyncSpecificSharedDataList(sharedDataList, localDataDictionary);

                if (!string.IsNullOrWhiteSpace(sharingLog))
                {
                    sharingLog += sharingLog + Environment.NewLine;
                }

                // On errors the method returns before merging addToLocal or touching any
                // timestamp, so a failed comparison leaves local data and timestamps as they were.
                if (!string.IsNullOrWhiteSpace(errors))
                {
                    sharingLog += errors + Environment.NewLine;
                    return sharingLog;
                }

                // Each item is round-tripped through JSON, so any object whose property names
                // match Territory's JSON form becomes a Territory before it is merged.
                foreach (var data in addToLocal)
                {
                    // Convert the shared data object to Models.Territory
                    Territory territory = JsonConvert.DeserializeObject<Territory>(JsonConvert.SerializeObject(data));

                    _nwsDataObject.AddUpdateTerritory(territory, true);
                }

                // The upload needs both a pending update and edit permission. A user without edit
                // access falls to the else branch, which takes the server timestamp even when
                // local items differ.
                if (needUpdate.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, UI_Objects.Enums.DataTypes.Territory1))
                {
                    // The new timestamp must be stored and copied to timestampsUpdated before
                    // serializing, so the uploaded data and the caller's timestamp record carry
                    // the same value.
                    _nwsDataObject.DataTimestamps.Territories3Timestamp = HelperMethods.GetTimestampUtcNow;

                    // Update the timestamps here before compressing and encrypting the data
                    timestampsUpdated.Territories3Timestamp = _nwsDataObject.DataTimestamps.Territories3Timestamp;

                    (bool success, string sharedDataToShare) = CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.Territories.Where(x => HelperMethods.IsIDInGroup(x.ID, 3)).GroupBy(x => x.ID).Select(x => x.First()).ToList(), jsonSettings));

                    // SetAsync replaces the whole shared document with the full deduplicated
                    // group, where the first record for each repeated ID is kept. Items absent
                    // locally are therefore gone from the shared copy after this write.
                    if (success)
                    {
                        await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_TERRITORIES3).SetAsync(new SharedDataDocument<string>(sharedDataToShare));
                    }
                    else
                    {
                        // On failure nothing is written, and the log is replaced with the
                        // localized message followed by the second returned value. The local
                        // timestamp has already advanced to now.
                        sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + sharedDataToShare;
                    }
                }
                else
                {
                    // With nothing to upload, the local timestamp is aligned to the server's so
                    // this group is treated as current.
                    _nwsDataObject.DataTimestamps.Territories3Timestamp = serverDataTimestamp;
                }

                return sharingLog;
            }
            catch (Exception ex)
            {
                // Any exception, including one from the Firestore calls, is appended to the log
                // and written to the error log. The text is then returned, so the caller must
                // inspect the string to detect failure.
                sharingLog += Environment.NewLine + "SyncTerritories3 Error: " + ex.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }

        #endregion

        #region // TerritoryAddresses1

        /// <summary>
        /// Follows the same steps as SyncTerritories3, applied to territory addresses in group 1
        /// and their own shared document and timestamp field.
        /// </summary>
        private async Task<string> SyncTerritoryAddresses1(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog = string.Empty;
            string errors = string.Empty;

            try
            {
                // Only addresses whose ID the helper places in group 1 are compared; a duplicate
                // ID makes ToDictionary throw into the catch block.
                Dictionary<string, object> localDataDictionary = _nwsDataObject.TerritoryAddresses
                    .Where(x => HelperMethods.IsIDInGroup(x.ID, 1))
                    .ToDictionary(x => x.ID.ToString(), x => (object)x);

                DocumentSnapshot sharedDataList = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_TERRITORY_ADDRESSES1).GetSnapshotAsync();

                (sharingLog, errors, List<object> addToLocal, List<object> needUpdate) = SyncSpecificSharedDataList(sharedDataList, localDataDictionary);

                if (!string.IsNullOrWhiteSpace(sharingLog))
                {
                    sharingLog += sharingLog + Environment.NewLine;
                }

                if (!string.IsNullOrWhiteSpace(errors))
                {
                    sharingLog += errors + Environment.NewLine;
                    return sharingLog;
                }

                foreach (var data in addToLocal)
                {
                    // Convert the shared data object to Models.TerritoryAddress
                    TerritoryAddress territoryAddress = JsonConvert.DeserializeObject<TerritoryAddress>(JsonConvert.SerializeObject(data));

                    _nwsDataObject.AddUpdateTerritoryAddress(territoryAddress, true, false);
                }

                // The permission check uses DataTypes.TerritoryAddress1; without that access,
                // pending updates are not uploaded and the server timestamp is adopted.
                if (needUpdate.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, UI_Objects.Enums.DataTypes.TerritoryAddress1))
                {
                    _nwsDataObject.DataTimestamps.TerritoryAddresses1Timestamp = HelperMethods.GetTimestampUtcNow;

                    // Update the timestamps here before compressing and encrypting the data
                    timestampsUpdated.TerritoryAddresses1Timestamp = _nwsDataObject.DataTimestamps.TerritoryAddresses1Timestamp;

                    (bool success, string sharedDataToShare) = CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.TerritoryAddresses.Where(x => HelperMethods.IsIDInGroup(x.ID, 1)).GroupBy(x => x.ID).Select(x => x.First()).ToList(), jsonSettings));

                    if (success)
                    {
                        // The full group 1 address list, deduplicated by ID, overwrites the shared
                        // document.
                        await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_TERRITORY_ADDRESSES1).SetAsync(new SharedDataDocument<string>(sharedDataToShare));
                    }
                    else
                    {
                        sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + sharedDataToShare;
                    }
                }
                else
                {
                    // The server timestamp becomes local when there is nothing to upload or no
                    // edit access.
                    _nwsDataObject.DataTimestamps.TerritoryAddresses1Timestamp = serverDataTimestamp;
                }

                return sharingLog;
            }
            catch (Exception ex)
            {
                // The exception is logged and returned as text rather than rethrown.
                sharingLog += Environment.NewLine + "SyncTerritoryAddresses1 Error: " + ex.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }

        #endregion

        #region // TerritoryAddresses2

        /// <summary>
        /// Same flow as SyncTerritoryAddresses1, applied to addresses in group 2, the
        /// TERRITORY_ADDRESSES2 document and TerritoryAddresses2Timestamp.
        /// </summary>
        private async Task<string> SyncTerritoryAddresses2(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog = string.Empty;
            string errors = string.Empty;

            try
            {
                // Group 2 addresses are selected by the same helper. A record in neither group 1
                // nor group 2 takes part in neither address sync.
                Dictionary<string, object> localDataDictionary = _nwsDataObject.TerritoryAddresses
                    .Where(x => HelperMethods.IsIDInGroup(x.ID, 2))
                    .ToDictionary(x => x.ID.ToString(), x => (object)x);

                DocumentSnapshot sharedDataList = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_TERRITORY_ADDRESSES2).GetSnapshotAsync();

                (sharingLog, errors, List<object> addToLocal, List<object> needUpdate) = SyncSpecificSharedDataList(sharedDataList, localDataDictionary);

                if (!string.IsNullOrWhiteSpace(sharingLog))
                {
                    sharingLog += sharingLog + Environment.NewLine;
                }

                if (!string.IsNullOrWhiteSpace(errors))
                {
                    sharingLog += errors + Environment.NewLine;
                    return sharingLog;
                }

                foreach (var data in addToLocal)
                {
                    // Convert the shared data object to Models.TerritoryAddress
                    TerritoryAddress territoryAddress = JsonConvert.DeserializeObject<TerritoryAddress>(JsonConvert.SerializeObject(data));

                    _nwsDataObject.AddUpdateTerritoryAddress(territoryAddress, true, false);
                }

                // As in SyncTerritoryAddresses1, edit access is checked against
                // DataTypes.TerritoryAddress1 before the group 2 upload.
                if (needUpdate.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, UI_Objects.Enums.DataTypes.TerritoryAddress1))
                {
                    _nwsDataObject.DataTimestamps.TerritoryAddresses2Timestamp = HelperMethods.GetTimestampUtcNow;

                    // Update the timestamps here before compressing and encrypting the data
                    timestampsUpdated.TerritoryAddresses2Timestamp = _nwsDataObject.DataTimestamps.TerritoryAddresses2Timestamp;

                    (bool success, string sharedDataToShare) = CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.TerritoryAddresses.Where(x => HelperMethods.IsIDInGroup(x.ID, 2)).GroupBy(x => x.ID).Select(x => x.First()).ToList(), jsonSettings));

                    if (success)
                    {
                        await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_TERRITORY_ADDRESSES2).SetAsync(new SharedDataDocument<string>(sharedDataToShare));
                    }
                    else
                    {
                        sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + sharedDataToShare;
                    }
                }
                else
                {
                    // The server timestamp is adopted for group 2 when no upload takes place.
                    _nwsDataObject.DataTimestamps.TerritoryAddresses2Timestamp = serverDataTimestamp;
                }

                return sharingLog;
            }
            catch (Exception ex)
            {
                // The error text names this method so log entries from the three syncs can be told
                // apart.
                sharingLog += Environment.NewLine + "SyncTerritoryAddresses2 Error: " + ex.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }
        #endregion
    }
}
