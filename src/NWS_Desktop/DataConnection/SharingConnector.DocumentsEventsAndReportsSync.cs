/*
 * Reconciles three congregation lists held in _nwsDataObject (documents, events and field service
 * reports), each with its own Firestore document under _sharedDataCollectionReference. Each method
 * puts the local list into a dictionary keyed by ID text and reads the cloud document.
 * SyncSpecificSharedDataList then says which server items to merge and fills itemsToRemove. When
 * that list is non-empty and the user has edit rights, the merged local list is compressed,
 * encrypted and written back, and a fresh timestamp is recorded. Otherwise the local timestamp
 * takes serverDataTimestamp. Exceptions in the sync steps become log text that is returned.
 */
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Google.Cloud.Firestore;
using Google.Cloud.Firestore.V1;
using Grpc.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using GongSolutions.Wpf.DragDrop.Utilities;
using System.Windows.Markup;
using Microsoft.WindowsAPICodePack.Dialogs;
using Spire.Doc.Documents;
using Newtonsoft.Json;

namespace NWS_Desktop.DataConnection
{
    public partial class SharingConnector : ObservableObject
    {
        /// <summary>
        /// Returns the text log for this list; it stays empty when the comparison gives no message
        /// and no error occurs. serverDataTimestamp is used only on the path that does not push,
        /// and timestampsUpdated is written only on the path that does.
        /// </summary>
        private async Task<string> SyncCongregationDocuments(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            // Declared outside the try so the catch can add the exception to whatever was logged
            // before the failure.
            string sharingLog = "";

            // Local items are keyed by ID.ToString(), so IDs 3 and 7 give the keys "3" and "7".
            // ToDictionary throws on a repeated ID, which goes to the catch before any data has
            // changed.
            try
            {
                ///Get Data From DB
                Dictionary<string, object> localDataDictionary = _nwsDataObject.CongregationDocuments.ToDictionary(x => x.ID.ToString(), x => (object)x); // ... from your local database
                // One Firestore document holds this whole shared list; the push below writes to
                // the same document path.
                DocumentSnapshot firebaseResultDocs = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_CONGREGATION_DOCUMENTS).GetSnapshotAsync();

                (string syncSharedDataListMessage, string copyErrorLog, List<object> itemsToAddOrUpdate, List<object> itemsToRemove) = SyncSpecificSharedDataList(firebaseResultDocs, localDataDictionary);

                // The comparison message starts the log. A newline is added only when the message
                // has visible text, so an empty message leaves the log empty.
                sharingLog = syncSharedDataListMessage;

                if (!string.IsNullOrWhiteSpace(sharingLog))
                {
                    sharingLog += System.Environment.NewLine;
                }

                // A non-empty copy error skips both the merge and the push, leaving the local list
                // and its timestamp as they were.
                if (!string.IsNullOrWhiteSpace(copyErrorLog))
                {
                    sharingLog += copyErrorLog + System.Environment.NewLine;
                }
                else
                {
                    #region Update From Server
                    // Server items arrive as untyped objects. Serializing each one to JSON and
                    // reading it back as CongregationDocument maps it onto the local model by
                    // property name before it is added or updated, with true passed for every
                    // item.
                    foreach (var item in itemsToAddOrUpdate)
                    {
                        var itemJson = JsonConvert.SerializeObject(item);
                        var castedItem = JsonConvert.DeserializeObject<CongregationDocument>(itemJson);
                        _nwsDataObject.AddUpdateCongregationDocument(castedItem, true);
                    }
                    #endregion

                    #region Push to Cloud
                    // The cloud copy is rewritten only when itemsToRemove has at least one entry
                    // and the user has edit access to congregation documents. A user without edit
                    // access goes to the else branch even when that list is non-empty.
                    if (itemsToRemove.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.CongregationDocument))
                    {
                        #region Local Timestamp
                        // The new local timestamp is copied into timestampsUpdated, a dynamic
                        // object, so that property assignment is resolved at run time. Both are
                        // set before encryption, so they keep the new value even if encryption
                        // fails.
                        _nwsDataObject.DataTimestamps.CongregationDocumentsTimestamp = Helpers.HelperMethods.GetTimestampUtcNow;
                        timestampsUpdated.CongregationDocumentsTimestamp = _nwsDataObject.DataTimestamps.CongregationDocumentsTimestamp;
                        #endregion
                        #region Server Data
                        // The payload is the whole local list after the merge, grouped by ID with
                        // the first entry of each group kept, serialized with jsonSettings, then
                        // compressed and encrypted. success decides whether returnMessage holds
                        // the payload or an error text.
                        bool success = false;
                        string returnMessage = "";

                        (success, returnMessage) = CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.CongregationDocuments.GroupBy(x => x.ID).Select(x => { return x.First(); }).ToList(), jsonSettings)); if (success)
                        {
                            // SetAsync without merge options replaces the document's contents with
                            // a single base64 field holding the encrypted payload.
                            await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_CONGREGATION_DOCUMENTS).SetAsync(new { base64 = returnMessage });
                        }
                        else
                        {
                            // On failure the log is replaced by the localized
                            // DataCouldNotBeEncrypted text plus the error, and nothing is written
                            // to the cloud.
                            sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + returnMessage;
                        }
                        #endregion
                    }
                    else
                    {
                        // With no push, the local timestamp takes the server's value, so both
                        // sides carry the same timestamp after the merge.
                        _nwsDataObject.DataTimestamps.CongregationDocumentsTimestamp = serverDataTimestamp; ///Because Data Is Identical
                    }
                    #endregion
                }

                return sharingLog;
            }
            catch (Exception ex)
            {
                // The exception text is added after the log gathered so far, written to the error
                // log and returned like a normal result instead of being rethrown.
                sharingLog += Environment.NewLine + "SyncCongregationDocuments Error: " + ex.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }
        /// <summary>
        /// Follows the same steps as SyncCongregationDocuments, using the events list, the
        /// CONGREGATION_SHARING_CONGREGATION_EVENTS document, CongregationEventsTimestamp and the
        /// CongregationEvent edit permission.
        /// </summary>
        private async Task<string> SyncCongregationEvents(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog = "";

            try
            {
                ///Get Data From DB
                Dictionary<string, object> localDataDictionary = _nwsDataObject.CongregationEvents.ToDictionary(x => x.ID.ToString(), x => (object)x); // ... from your local database
                DocumentSnapshot firebaseResultDocs = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_CONGREGATION_EVENTS).GetSnapshotAsync();

                (string syncSharedDataListMessage, string copyErrorLog, List<object> itemsToAddOrUpdate, List<object> itemsToRemove) = SyncSpecificSharedDataList(firebaseResultDocs, localDataDictionary);

                sharingLog = syncSharedDataListMessage;

                if (!string.IsNullOrWhiteSpace(sharingLog))
                {
                    sharingLog += System.Environment.NewLine;
                }

                // As with documents, a copy error stops this list before any merge or push.
                if (!string.IsNullOrWhiteSpace(copyErrorLog))
                {
                    sharingLog += copyErrorLog + System.Environment.NewLine;
                }
                else
                {
                    #region Update From Server
                    foreach (var item in itemsToAddOrUpdate)
                    {
                        var itemJson = JsonConvert.SerializeObject(item);
                        // The JSON round trip turns each server object into a CongregationEvent
                        // before AddUpdateCongregationEvent merges it.
                        var castedItem = JsonConvert.DeserializeObject<CongregationEvent>(itemJson);
                        _nwsDataObject.AddUpdateCongregationEvent(castedItem, true);
                    }
                    #endregion
                    #region Push to Cloud
                    // The event list is pushed only when itemsToRemove is non-empty and the user
                    // can edit events. Only this path changes CongregationEventsTimestamp to the
                    // current time.
                    if (itemsToRemove.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.CongregationEvent))
                    {
                        #region Local Timestamp
                        _nwsDataObject.DataTimestamps.CongregationEventsTimestamp = Helpers.HelperMethods.GetTimestampUtcNow; timestampsUpdated.CongregationEventsTimestamp = _nwsDataObject.DataTimestamps.CongregationEventsTimestamp;
                        #endregion
                        #region Server Data
                        // Same grouping by ID, keeping the first entry per ID, then serialization
                        // and encryption of the merged event list.
                        bool success = false;
                        string returnMessage = "";

                        (success, returnMessage) = CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.CongregationEvents.GroupBy(x => x.ID).Select(x => { return x.First(); }).ToList(), jsonSettings)); if (success)
                        {
                            await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_CONGREGATION_EVENTS).SetAsync(new { base64 = returnMessage });
                        }
                        else
                        {
                            sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + returnMessage;
                        }
                        #endregion
                    }
                    else
                    {
                        // Without a push, the event timestamp is taken from the server.
                        _nwsDataObject.DataTimestamps.CongregationEventsTimestamp = serverDataTimestamp; ///Because Data Is Identical
                    }
                    #endregion
                }

                return sharingLog;
            }
            catch (Exception ex)
            {
                // The method name in the prefix shows which list failed when the three logs are
                // read together.
                sharingLog += Environment.NewLine + "SyncCongregationEvents Error: " + ex.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }
        /// <summary>
        /// Same flow as SyncCongregationDocuments, applied to field service reports.
        /// </summary>
        private async Task<string> SyncCongregationFieldServiceReports(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            // The log works the same way as in the other two methods: a comparison message, then
            // either a copy error or a possible encryption error.
            string sharingLog = "";

            try
            {
                ///Get Data From DB
                Dictionary<string, object> localDataDictionary = _nwsDataObject.CongregationFieldServiceReports.ToDictionary(x => x.ID.ToString(), x => (object)x); // ... from your local database
                // The field service report document uses the
                // CONGREGATION_SHARING_CONGREGATION_FIELD_SERVICE_REPORT constant, and the push
                // below writes to that same document.
                DocumentSnapshot firebaseResultDocs = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_CONGREGATION_FIELD_SERVICE_REPORT).GetSnapshotAsync();

                (string syncSharedDataListMessage, string copyErrorLog, List<object> itemsToAddOrUpdate, List<object> itemsToRemove) = SyncSpecificSharedDataList(firebaseResultDocs, localDataDictionary);

                sharingLog = syncSharedDataListMessage;

                if (!string.IsNullOrWhiteSpace(sharingLog))
                {
                    sharingLog += System.Environment.NewLine;
                }

                if (!string.IsNullOrWhiteSpace(copyErrorLog))
                {
                    sharingLog += copyErrorLog + System.Environment.NewLine;
                }
                else
                {
                    #region Update From Server
                    foreach (var item in itemsToAddOrUpdate)
                    {
                        var itemJson = JsonConvert.SerializeObject(item);
                        // Server items are converted to CongregationFieldServiceReport through
                        // JSON before they are merged.
                        var castedItem = JsonConvert.DeserializeObject<CongregationFieldServiceReport>(itemJson);
                        _nwsDataObject.AddUpdateCongregationFieldServiceReport(castedItem, true);
                    }
                    #endregion

                    #region Push to Cloud
                    // The push needs a non-empty itemsToRemove and edit access for
                    // CongregationFieldServiceReport data.
                    if (itemsToRemove.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.CongregationFieldServiceReport))
                    {
                        #region Local Timestamp
                        _nwsDataObject.DataTimestamps.CongregationFieldServiceReportsTimestamp = Helpers.HelperMethods.GetTimestampUtcNow; timestampsUpdated.CongregationFieldServiceReportsTimestamp = _nwsDataObject.DataTimestamps.CongregationFieldServiceReportsTimestamp;
                        #endregion
                        #region Server Data
                        bool success = false;
                        string returnMessage = "";

                        (success, returnMessage) = CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.CongregationFieldServiceReports.GroupBy(x => x.ID).Select(x => { return x.First(); }).ToList(), jsonSettings)); if (success)
                        {
                            // The write replaces the whole report document with the encrypted
                            // base64 field.
                            await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_CONGREGATION_FIELD_SERVICE_REPORT).SetAsync(new { base64 = returnMessage });
                        }
                        else
                        {
                            sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + returnMessage;
                        }

                        #endregion
                    }
                    else
                    {
                        // With no push, the report timestamp is aligned with the server's value.
                        _nwsDataObject.DataTimestamps.CongregationFieldServiceReportsTimestamp = serverDataTimestamp; ///Because Data Is Identical
                    }
                    #endregion
                }

                return sharingLog;
            }
            catch (Exception ex)
            {
                // The failure is logged and returned, just as in the documents and events methods.
                sharingLog += Environment.NewLine + "SyncCongregationFieldServiceReports Error: " + ex.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }
    }
}
