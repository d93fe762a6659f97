/*
 * Three async methods follow the same steps to sync field service templates, public witnessing
 * locations and public witnessing reservations with documents in a shared Firestore collection.
 * Each builds a dictionary of local items keyed by ID string, fetches the matching document
 * snapshot, and passes both to SyncSpecificSharedDataList. That call returns a log, a critical
 * error, the downloaded items and the local items that are changed or new. Downloaded items are
 * merged locally first. If local changes exist and the user has edit access, the whole list is
 * compressed, encrypted and written back with a fresh timestamp; otherwise the local timestamp
 * takes the server's value.
 */
using Google.Cloud.Firestore;
using MicroMvvm;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace NWS_Desktop.DataConnection
{
    public partial class SharingConnector : ObservableObject
    {
        /// <summary>
        /// Returns the accumulated log text, which stays empty when there is nothing to report.
        /// serverDataTimestamp is the shared data's timestamp, adopted when nothing is uploaded.
        /// timestampsUpdated is the caller's object and receives the new timestamp when an upload
        /// happens.
        /// </summary>
        async private Task<string> SyncFieldServiceTemplates(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog = "";
            // The chained assignment sets both strings to empty.
            string err = sharingLog = "";

            try
            {
                // ToDictionary throws ArgumentException when two templates share an ID. The catch
                // block below turns that into an error log entry, and no merge or upload happens.
                var localDataDictionary = _nwsDataObject.FieldServiceTemplates.ToDictionary(x => x.ID.ToString(), x => x as object);

                // The snapshot is read before any local merge, so SyncSpecificSharedDataList
                // compares the untouched local list against the current shared document.
                var first = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_FIELD_SERVICE_TEMPLATES).GetSnapshotAsync();
                (string syncLog, string criticalError, var downloadedData, var newData) = SyncSpecificSharedDataList(first, localDataDictionary);
                err = criticalError;
                var list = downloadedData;
                var changedOrNewLocal = newData;

                if (!string.IsNullOrWhiteSpace(syncLog))
                {
                    sharingLog += syncLog + Environment.NewLine;
                }

                // A critical error skips both the merge and the upload, and the local timestamp
                // keeps its value.
                if (!string.IsNullOrWhiteSpace(err))
                {
                    sharingLog += err + Environment.NewLine;

                }
                else
                {
                    foreach (var item in list)
                    {
                        // The downloaded item is round-tripped through JSON, whatever its runtime
                        // type, to turn it into a typed FieldServiceTemplate.
                        var temp = JsonConvert.SerializeObject(item);
                        FieldServiceTemplate t = JsonConvert.DeserializeObject<FieldServiceTemplate>(temp);
                        // Merging happens before the upload below, so the list that is written
                        // back already contains the remote changes.
                        _nwsDataObject.AddUpdateFieldServiceTemplate(t, true);
                    }

                    // An upload needs at least one changed or new local item and edit access for
                    // this data type. Without edit access, local edits are not pushed and the
                    // server timestamp is adopted instead.
                    if (changedOrNewLocal.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.FieldServiceTemplate))
                    {
                        _nwsDataObject.DataTimestamps.FieldServiceTemplatesTimestamp = HelperMethods.GetTimestampUtcNow;
                        // timestampsUpdated is dynamic, so this property is bound at runtime on
                        // whatever object the caller passed.
                        timestampsUpdated.FieldServiceTemplatesTimestamp = _nwsDataObject.DataTimestamps.FieldServiceTemplatesTimestamp;

                        (bool success, var encryptedCompressedEncodedData) = CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.FieldServiceTemplates.GroupBy(x => x.ID).Select(x => x.First()).ToList(), jsonSettings));
                        // The list being uploaded is grouped by ID and keeps the first item of
                        // each group, so the shared copy has one entry per ID even if the local
                        // list holds duplicates.
                        if (success)
                        {
                            // SetAsync without merge options replaces the whole document with the
                            // new encrypted payload.
                            var writeResult = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_FIELD_SERVICE_TEMPLATES).SetAsync(new SharedDataDocument<string>(encryptedCompressedEncodedData));
                        }
                        else
                        {
                            // The second tuple value holds the error detail here. This line
                            // overwrites the log gathered earlier rather than appending to it. The
                            // local timestamp has already been advanced even though nothing was
                            // written.
                            sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + encryptedCompressedEncodedData;
                        }
                    }
                    else
                    {
                        // With nothing to push, the local timestamp is set to the server's,
                        // marking the local list as current with the shared copy.
                        _nwsDataObject.DataTimestamps.FieldServiceTemplatesTimestamp = serverDataTimestamp;
                    }
                }

                return sharingLog;
            }
            catch (Exception ex)
            {
                // Any exception, from Firestore, JSON or the duplicate-key case, is appended to
                // the log, written to the error log and returned instead of being rethrown.
                sharingLog += Environment.NewLine + "SyncFieldServiceTemplates Error: " + ex.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return (sharingLog);
            }
        }

        /// <summary>
        /// Same flow as SyncFieldServiceTemplates, applied to public witnessing locations and their
        /// own shared document and timestamp.
        /// </summary>
        async private Task<string> SyncPublicWitnessingLocations(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog = "";
            string err = sharingLog = "";

            try
            {
                // Duplicate location IDs make ToDictionary throw, and that lands in the catch
                // block.
                var localDataDictionary = _nwsDataObject.PublicWitnessingLocations.ToDictionary(x => x.ID.ToString(), x => x as object);

                var first = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_PUBLIC_WITNESSING_LOCATIONS).GetSnapshotAsync();
                (string syncLog, string criticalError, var downloadedData, var newData) = SyncSpecificSharedDataList(first, localDataDictionary);
                err = criticalError;
                var list = downloadedData;
                var changedOrNewLocal = newData;

                if (!string.IsNullOrWhiteSpace(syncLog))
                {
                    sharingLog += syncLog + Environment.NewLine;
                }

                // On a critical error, merging, uploading and the timestamp change are all
                // skipped.
                if (!string.IsNullOrWhiteSpace(err))
                {
                    sharingLog += err + Environment.NewLine;
                }
                else
                {
                    foreach (var item in list)
                    {
                        var temp = JsonConvert.SerializeObject(item);
                        PublicWitnessingLocation t = JsonConvert.DeserializeObject<PublicWitnessingLocation>(temp);
                        // Each downloaded location is merged before the possible upload, so the
                        // re-uploaded list includes it.
                        _nwsDataObject.AddUpdatePublicWitnessingLocation(t, true);
                    }

                    if (changedOrNewLocal.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.PublicWitnessingLocation))
                    {
                        _nwsDataObject.DataTimestamps.PublicWitnessingLocationsTimestamp = HelperMethods.GetTimestampUtcNow;
                        // This sets the new timestamp on the caller's dynamic object so the caller
                        // can see that this data type was uploaded.
                        timestampsUpdated.PublicWitnessingLocationsTimestamp = _nwsDataObject.DataTimestamps.PublicWitnessingLocationsTimestamp;

                        (bool success, var encryptedCompressedEncodedData) = CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.PublicWitnessingLocations.GroupBy(x => x.ID).Select(x => x.First()).ToList(), jsonSettings));
                        if (success)
                        {
                            var writeResult = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_PUBLIC_WITNESSING_LOCATIONS).SetAsync(new SharedDataDocument<string>(encryptedCompressedEncodedData));
                        }
                        else
                        {
                            // The encryption failure message replaces the earlier log contents.
                            sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + encryptedCompressedEncodedData;
                        }
                    }
                    else
                    {
                        // The server timestamp is adopted when there is no upload, whether there
                        // were no local changes or no edit access.
                        _nwsDataObject.DataTimestamps.PublicWitnessingLocationsTimestamp = serverDataTimestamp;
                    }
                }

                return sharingLog;
            }
            catch (Exception ex)
            {
                sharingLog += Environment.NewLine + "SyncPublicWitnessingLocations Error: " + ex.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return (sharingLog);
            }
        }

        /// <summary>
        /// Same flow again for public witnessing reservations. The only difference is the extra
        /// third argument passed to AddUpdatePublicWitnessingReservation.
        /// </summary>
        async private Task<string> SyncPublicWitnessingReservations(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog = "";
            string err = sharingLog = "";

            try
            {
                // Reservations are keyed by ID string, so duplicate IDs raise an exception and are
                // reported through the catch block.
                var localDataDictionary = _nwsDataObject.PublicWitnessingReservations.ToDictionary(x => x.ID.ToString(), x => x as object);

                var first = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_PUBLIC_WITNESSING_RESERVATIONS).GetSnapshotAsync();
                (string syncLog, string criticalError, var downloadedData, var newData) = SyncSpecificSharedDataList(first, localDataDictionary);
                err = criticalError;
                var list = downloadedData;
                var changedOrNewLocal = newData;

                if (!string.IsNullOrWhiteSpace(syncLog))
                {
                    sharingLog += syncLog + Environment.NewLine;
                }

                if (!string.IsNullOrWhiteSpace(err))
                {
                    sharingLog += err + Environment.NewLine;
                }
                else
                {
                    foreach (var item in list)
                    {
                        var temp = JsonConvert.SerializeObject(item);
                        PublicWitnessingReservation t = JsonConvert.DeserializeObject<PublicWitnessingReservation>(temp);
                        // AddUpdatePublicWitnessingReservation takes an additional false argument
                        // compared with the other two merge calls.
                        _nwsDataObject.AddUpdatePublicWitnessingReservation(t, true, false);
                    }

                    // Edit access is checked for the reservation data type specifically, separate
                    // from the other two lists.
                    if (changedOrNewLocal.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.PublicWitnessingReservation))
                    {
                        _nwsDataObject.DataTimestamps.PublicWitnessingReservationsTimestamp = HelperMethods.GetTimestampUtcNow;
                        timestampsUpdated.PublicWitnessingReservationsTimestamp = _nwsDataObject.DataTimestamps.PublicWitnessingReservationsTimestamp;

                        (bool success, var encryptedCompressedEncodedData) = CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.PublicWitnessingReservations.GroupBy(x => x.ID).Select(x => x.First()).ToList(), jsonSettings));
                        if (success)
                        {
                            // The de-duplicated, encrypted reservation list overwrites the shared
                            // reservations document.
                            var writeResult = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_PUBLIC_WITNESSING_RESERVATIONS).SetAsync(new SharedDataDocument<string>(encryptedCompressedEncodedData));
                        }
                        else
                        {
                            sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + encryptedCompressedEncodedData;
                        }
                    }
                    else
                    {
                        // The local reservations timestamp mirrors the server's when nothing is
                        // pushed.
                        _nwsDataObject.DataTimestamps.PublicWitnessingReservationsTimestamp = serverDataTimestamp;
                    }
                }

                return sharingLog;
            }
            catch (Exception ex)
            {
                // The method name is included in the message so the logged error shows which of
                // the three syncs failed.
                sharingLog += Environment.NewLine + "SyncPublicWitnessingReservations Error: " + ex.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return (sharingLog);
            }
        }
    }
}
