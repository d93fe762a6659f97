/*
 * Reconciles congregation-wide shared records between the local data object and encrypted
 * documents in a Firestore collection. The app, schedule and territory methods each read one
 * document, decrypt its "data" field, compare record timestamps, and then either take the server
 * copy locally or, when the local copy is newer or the server has none and the user has edit
 * access, upload the local copy. The announcements method hands list merging to
 * SyncSpecificSharedDataList, applies the items it returns for local update, and uploads the whole
 * list when items need sending. Each method returns a log string instead of throwing, and writes
 * any fresh timestamp both to DataTimestamps and to the dynamic timestampsUpdated object.
 */
using Google.Cloud.Firestore;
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
    public partial class SharingConnector : MicroMvvm.ObservableObject
    {
        #region Sync Shared Data Methods

        /// <summary>
        /// Syncs the single CongregationApp record and returns an empty string on success, or a
        /// message describing a decrypt, encrypt or thrown error; serverDataTimestamp is stored
        /// locally whenever nothing is uploaded.
        /// </summary>
        private async Task<string> SyncCongregationApp(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog = "";
            // Set when the server has no copy or holds an older one; the upload also needs edit
            // access.
            Boolean updateServerCongregationApp = false;

            try
            {
                var serverCongregationAppSnapshot =
                    await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_CONGREGATION_APP).GetSnapshotAsync();
                // A document without a "data" field counts as having no server copy, so the local
                // record is pushed.
                if (!serverCongregationAppSnapshot.ContainsField("data"))
                {
                    updateServerCongregationApp = true;
                }
                else
                {
                    bool decryptSuccess;
                    string serverCongregationAppText;
                    (decryptSuccess, serverCongregationAppText) = DecryptDecompressSharedData(serverCongregationAppSnapshot.GetValue<string>("data"));
                    // On failure the second tuple value is logged as the error text, not parsed as
                    // JSON.
                    if (decryptSuccess)
                    {
                        var serverCongregationApp = JsonConvert.DeserializeObject<CongregationApp>(serverCongregationAppText);

                        // Example: local timestamp 200 against server 150 uploads local; local 100
                        // against server 150 takes the server copy; equal timestamps change
                        // neither record.
                        if (_nwsDataObject.CongregationApp.Timestamp > serverCongregationApp.Timestamp)
                        {
                            updateServerCongregationApp = true;
                        }
                        else if (_nwsDataObject.CongregationApp.Timestamp < serverCongregationApp.Timestamp) // Use server
                        {
                            // After the server record is taken, the local sync stamp is set to
                            // serverDataTimestamp so both sides agree on when this data last
                            // changed.
                            _nwsDataObject.UpdateCongregationApp(serverCongregationApp, true);
                            _nwsDataObject.DataTimestamps.CongregationAppTimestamp = serverDataTimestamp;
                        }
                    }
                    else
                    {
                        // The upload flag stays false here, so control reaches the else branch
                        // below and the local stamp is set to serverDataTimestamp.
                        sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeDecrypted
                            + ": " + serverCongregationAppText;
                    }
                }


                // A user without edit rights never writes, even when the local copy is newer; the
                // else branch then stamps the data with serverDataTimestamp.
                if (updateServerCongregationApp
                    && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.CongregationApp))
                {
                    // A fresh stamp is taken for the upload, replacing any serverDataTimestamp set
                    // earlier.
                    _nwsDataObject.DataTimestamps.CongregationAppTimestamp = HelperMethods.GetTimestampUtcNow;
                    // The same value is written to the caller's dynamic object so the new stamp is
                    // visible outside this method.
                    timestampsUpdated.CongregationAppTimestamp = _nwsDataObject.DataTimestamps.CongregationAppTimestamp;

                    bool compressEncryptSuccess;
                    string updatedConfig;

                    (compressEncryptSuccess, updatedConfig) =
                            CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.CongregationApp, jsonSettings));
                    // If compression or encryption fails, nothing is written and the returned text
                    // goes into the log.
                    if (compressEncryptSuccess)
                    {
                        // SetAsync without merge options replaces the whole document, leaving only
                        // the single "data" field.
                        _ = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_CONGREGATION_APP)
                            .SetAsync(new { data = updatedConfig });
                    }
                    else
                    {
                        sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted
                            + ": " + updatedConfig;
                    }

                }
                else
                {
                    // Reached when timestamps are equal, the server copy was newer, decryption
                    // failed or the user lacks edit access.
                    _nwsDataObject.DataTimestamps.CongregationAppTimestamp = serverDataTimestamp;
                }

                return sharingLog;
            }
            catch (Exception ex)
            {
                // The exception text is appended to any earlier message, written to the error log
                // and returned, so the caller keeps running.
                sharingLog += Environment.NewLine + "SyncCongregationApp Error: " + ex.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }

        /// <summary>
        /// Follows the same steps as SyncCongregationApp, but for the CongregationSchedule record
        /// and its own document, access type and timestamp field.
        /// </summary>
        private async Task<string> SyncCongregationSchedule(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog = "";
            Boolean updateServerCongregationSchedule = false;

            try
            {
                var serverCongregationScheduleSnapshot =
                    await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_CONGREGATION_SCHEDULE).GetSnapshotAsync();
                // No "data" field means no server schedule exists, so the local schedule is
                // uploaded if the user may edit.
                if (!serverCongregationScheduleSnapshot.ContainsField("data"))
                {
                    updateServerCongregationSchedule = true;
                }
                else
                {
                    bool decryptSuccess;
                    string serverCongregationScheduleText;
                    (decryptSuccess, serverCongregationScheduleText) = DecryptDecompressSharedData(serverCongregationScheduleSnapshot.GetValue<string>("data"));
                    if (decryptSuccess)
                    {
                        var serverCongregationSchedule = JsonConvert.DeserializeObject<CongregationSchedule>(serverCongregationScheduleText);

                        // The newer record wins; equal timestamps leave both copies as they are.
                        if (_nwsDataObject.CongregationSchedule.Timestamp > serverCongregationSchedule.Timestamp)
                        {
                            updateServerCongregationSchedule = true;
                        }
                        else if (_nwsDataObject.CongregationSchedule.Timestamp < serverCongregationSchedule.Timestamp) // Use server
                        {
                            _nwsDataObject.UpdateCongregationSchedule(serverCongregationSchedule, true);
                            _nwsDataObject.DataTimestamps.CongregationScheduleTimestamp = serverDataTimestamp;
                        }
                    }
                    else
                    {
                        // A decrypt failure does not set the upload flag, so the schedule stamp
                        // falls back to serverDataTimestamp below.
                        sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeDecrypted
                            + ": " + serverCongregationScheduleText;
                    }
                }


                if (updateServerCongregationSchedule
                    && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.CongregationSchedule))
                {
                    // Stamped just before serializing, so the uploaded schedule and the returned
                    // timestamp share one value.
                    _nwsDataObject.DataTimestamps.CongregationScheduleTimestamp = HelperMethods.GetTimestampUtcNow;
                    timestampsUpdated.CongregationScheduleTimestamp = _nwsDataObject.DataTimestamps.CongregationScheduleTimestamp;

                    bool compressEncryptSuccess;
                    string updatedConfig;

                    (compressEncryptSuccess, updatedConfig) =
                            CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.CongregationSchedule, jsonSettings));
                    if (compressEncryptSuccess)
                    {
                        // This overwrites the schedule document with the freshly encrypted
                        // payload.
                        _ = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_CONGREGATION_SCHEDULE)
                            .SetAsync(new { data = updatedConfig });
                    }
                    else
                    {
                        sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted
                            + ": " + updatedConfig;
                    }

                }
                else
                {
                    _nwsDataObject.DataTimestamps.CongregationScheduleTimestamp = serverDataTimestamp;
                }

                return sharingLog;
            }
            catch (Exception ex)
            {
                // Failures are logged and returned rather than rethrown.
                sharingLog += Environment.NewLine + "SyncCongregationSchedule Error: " + ex.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }

        /// <summary>
        /// Follows the same steps as SyncCongregationApp, but for the CongregationTerritory record,
        /// its document and edit-access type.
        /// </summary>
        private async Task<string> SyncCongregationTerritory(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog = "";
            Boolean updateServerCongregationTerritory = false;

            try
            {
                var serverCongregationTerritorySnapshot =
                        await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_CONGREGATION_TERRITORY).GetSnapshotAsync();
                if (!serverCongregationTerritorySnapshot.ContainsField("data"))
                {
                    updateServerCongregationTerritory = true;
                }
                else
                {
                    bool decryptSuccess;
                    string serverCongregationTerritoryText;
                    (decryptSuccess, serverCongregationTerritoryText) = DecryptDecompressSharedData(serverCongregationTerritorySnapshot.GetValue<string>("data"));
                    if (decryptSuccess)
                    {
                        var serverCongregationTerritory = JsonConvert.DeserializeObject<CongregationTerritory>(serverCongregationTerritoryText);
                        // Example: local territory at 300 against server 250 sets the upload flag;
                        // at 250 against 300 the server territory replaces the local one.
                        if (_nwsDataObject.CongregationTerritory.Timestamp > serverCongregationTerritory.Timestamp)
                        {
                            updateServerCongregationTerritory = true;
                        }
                        else if (_nwsDataObject.CongregationTerritory.Timestamp < serverCongregationTerritory.Timestamp) // Use server
                        {
                            _nwsDataObject.UpdateCongregationTerritory(serverCongregationTerritory, true);
                            _nwsDataObject.DataTimestamps.CongregationTerritoryTimestamp = serverDataTimestamp;
                        }
                    }
                    else
                    {
                        sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeDecrypted
                            + ": " + serverCongregationTerritoryText;
                    }
                }


                if (updateServerCongregationTerritory
                    && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.CongregationTerritory))
                {
                    // The fresh stamp goes into DataTimestamps and into timestampsUpdated before
                    // the upload is attempted.
                    _nwsDataObject.DataTimestamps.CongregationTerritoryTimestamp = HelperMethods.GetTimestampUtcNow;
                    timestampsUpdated.CongregationTerritoryTimestamp = _nwsDataObject.DataTimestamps.CongregationTerritoryTimestamp;

                    bool compressEncryptSuccess;
                    string updatedConfig;

                    (compressEncryptSuccess, updatedConfig) =
                            CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.CongregationTerritory, jsonSettings));
                    if (compressEncryptSuccess)
                    {
                        _ = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_CONGREGATION_TERRITORY)
                            .SetAsync(new { data = updatedConfig });
                    }
                    else
                    {
                        // On an encrypt failure the territory stamp has already been refreshed,
                        // but the document is not written.
                        sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted
                            + ": " + updatedConfig;
                    }

                }
                else
                {
                    _nwsDataObject.DataTimestamps.CongregationTerritoryTimestamp = serverDataTimestamp;
                }

                return sharingLog;
            }
            catch (Exception ex)
            {
                // Any exception from Firestore, deserialization or the update calls ends here.
                sharingLog += Environment.NewLine + "SyncCongregationTerritory Error: " + ex.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }

        /// <summary>
        /// Syncs the announcements list item by item through SyncSpecificSharedDataList, then
        /// writes the full local list back when the merge found items to send.
        /// </summary>
        private async Task<string> SyncCongregationAnnouncements(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog = "";
            string syncListLog = "";

            try
            {
                // Keyed by ID string for the merge; two announcements with the same ID make
                // ToDictionary throw, which the catch block turns into a log entry.
                var localDataDictionary = _nwsDataObject.CongregationAnnouncements.ToDictionary(x => x.ID.ToString(), x => (object)x);

                // The snapshot is passed whole, so the list helper reads and decrypts its field.
                var serverAnnouncementsSnapshot = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_CONGREGATION_ANNOUNCEMENTS)
                .GetSnapshotAsync();

                List<dynamic> addUpdateRecentToServerList;
                List<dynamic> updateLocalList;
                (sharingLog, syncListLog, updateLocalList, addUpdateRecentToServerList)
                    = SyncSpecificSharedDataList(serverAnnouncementsSnapshot, localDataDictionary);
                if (!string.IsNullOrWhiteSpace(sharingLog))
                {
                    sharingLog += sharingLog + Environment.NewLine;
                }

                // A non-empty merge log skips both local updates and the upload, and leaves the
                // announcements timestamp unchanged.
                if (!string.IsNullOrWhiteSpace(syncListLog))
                {
                    sharingLog += syncListLog + Environment.NewLine;
                }
                else
                {
                    foreach (var congregationAnnouncement in updateLocalList)
                    {
                        // Items come back as dynamic objects, so a JSON round trip turns each into
                        // a typed CongregationAnnouncement before it is stored.
                        CongregationAnnouncement updatedItem =
                            JsonConvert.DeserializeObject<CongregationAnnouncement>(
                            JsonConvert.SerializeObject(congregationAnnouncement));
                        _nwsDataObject.AddUpdateCongregationAnnouncement(updatedItem, true);
                    }

                    // Uploading needs at least one item marked for the server and edit access for
                    // announcements.
                    if (addUpdateRecentToServerList.Count > 0
                        && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.CongregationAnnouncement))
                    {
                        _nwsDataObject.DataTimestamps.CongregationAnnouncementsTimestamp = HelperMethods.GetTimestampUtcNow;
                        timestampsUpdated.CongregationAnnouncementsTimestamp = _nwsDataObject.DataTimestamps.CongregationAnnouncementsTimestamp;

                        bool compressEncryptSuccess;
                        string updatedListText;

                        // Keeps the first announcement for each ID so the uploaded list holds no
                        // repeated IDs.
                        List<CongregationAnnouncement> localAnnouncementsData =
                            _nwsDataObject.CongregationAnnouncements
                            .GroupBy(x => x.ID)
                            .Select(x => x.First())
                            .ToList();

                        (compressEncryptSuccess, updatedListText) =
                            CompressEncryptSharedData(JsonConvert.SerializeObject(localAnnouncementsData, jsonSettings));
                        if (compressEncryptSuccess)
                        {
                            // The whole list is written as one encrypted "data" value, replacing
                            // the previous document.
                            await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_CONGREGATION_ANNOUNCEMENTS)
                                .SetAsync(new { data = updatedListText });
                        }
                        else
                        {
                            sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted
                                + ": " + updatedListText;
                        }

                    }
                    else
                    {
                        // With nothing to upload or no edit rights, the local stamp follows the
                        // server's.
                        _nwsDataObject.DataTimestamps.CongregationAnnouncementsTimestamp = serverDataTimestamp;
                    }
                }
                return sharingLog;
            }
            catch (Exception ex)
            {
                // Errors are appended to the log, written out and returned rather than thrown.
                sharingLog += Environment.NewLine + "SyncCongregationAnnouncements Error: " + ex.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }

        #endregion
    }
}
