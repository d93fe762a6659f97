/*
 * Three methods synchronise circuits, public speaker congregations and public speakers between the
 * local data object and their shared Firestore documents, all following the same steps. Each reads
 * its document's snapshot and passes it, along with the local items keyed by ID string, to
 * SyncSpecificSharedDataList, which returns log text, a second message string, objects to insert
 * and a not-updated list. If the message string is non-blank, it is only logged. Otherwise the
 * returned objects are added locally. If the not-updated list is non-empty and the user has edit
 * access, the de-duplicated local list is compressed, encrypted and written back under a fresh
 * timestamp; if not, the server timestamp is adopted. Errors are logged and returned as text
 * instead of being thrown.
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
using System.Windows;

namespace NWS_Desktop.DataConnection
{
    public partial class SharingConnector : ObservableObject
    {
        /// <summary>
        /// serverDataTimestamp is stored locally only when nothing is uploaded, while
        /// timestampsUpdated is a dynamic object that receives the new CircuitsTimestamp only when
        /// an upload is attempted.
        /// </summary>
        private async Task<string> SyncCircuits(long serverDataTimestamp, dynamic timestampsUpdated)
        {

            string sharingLog = "";
            string decryptedCompressedData = "";

            try
            {
                // ToDictionary throws on a repeated ID, so two local circuits sharing an ID send
                // the whole sync to the catch block before the snapshot is read, even though the
                // upload below would have de-duplicated them.
                Dictionary<string, object> localDataDictionary = _nwsDataObject.Circuits.ToDictionary<Circuit, string, object>(x => x.ID.ToString(), x => x);

                List<dynamic> listOfInsertedObjects, notUpdatedList;

                // get the shared object's collection
                DocumentSnapshot snapshot = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_CIRCUITS).GetSnapshotAsync();

                (sharingLog, decryptedCompressedData, listOfInsertedObjects, notUpdatedList) = SyncSpecificSharedDataList(snapshot, localDataDictionary);

                // save log
                if (!string.IsNullOrWhiteSpace(sharingLog))
                {
                    // The newline makes any following message start on its own line in the
                    // returned log.
                    sharingLog = $"{sharingLog}{Environment.NewLine}";
                }

                // A non-blank value here skips every later step, so no shared items are inserted
                // and the local circuits timestamp is left unchanged.
                if (!string.IsNullOrWhiteSpace(decryptedCompressedData))
                {
                    // save sharing log
                    sharingLog = sharingLog + $"{decryptedCompressedData}{Environment.NewLine}";
                }
                else
                {
                    // add new items from the List<object> to _nwsDataObject.Circuits
                    foreach (dynamic declaredObj in listOfInsertedObjects)
                    {
                        // Serialising the dynamic item and then deserialising it turns whatever
                        // shape the shared list produced into a typed Circuit; because obj is
                        // dynamic, the DeserializeObject call is bound at runtime.
                        dynamic obj = JsonConvert.SerializeObject(declaredObj);
                        Circuit model = JsonConvert.DeserializeObject<Circuit>(obj);
                        _nwsDataObject.AddUpdateCircuit(model, true);
                    }

                    // Now update the timestamps but that will only work if current user can edit shared data
                    if (notUpdatedList.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.Circuit))
                    {
                        // The timestamp is set before the upload, so if SetAsync throws, the local
                        // and reported timestamps still hold the new value while the catch block
                        // logs the error.
                        _nwsDataObject.DataTimestamps.CircuitsTimestamp = HelperMethods.GetTimestampUtcNow;
                        timestampsUpdated.CircuitsTimestamp = _nwsDataObject.DataTimestamps.CircuitsTimestamp;

                        // update cloud circuit records with what was not updated
                        (bool couldWeCompress, string encryptedData) = CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.Circuits.GroupBy(x => x.ID).Select(x => x.First()).ToList(), jsonSettings));
                        if (couldWeCompress)
                        {
                            // SetAsync without merge options replaces the whole document, leaving
                            // a single data field holding the encrypted list.
                            await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_CIRCUITS).SetAsync(new { data = encryptedData });
                        }
                        else
                        {
                            // Plain assignment here discards any log text gathered earlier in this
                            // call, and encryptedData carries the failure detail rather than data.
                            sharingLog = $"{_nwsDataObject.ProgramUI.DataCouldNotBeEncrypted}: {encryptedData}";
                        }
                    }
                    else
                    {
                        // Taking the server's timestamp marks the local circuits as current with
                        // the shared copy when nothing needs pushing back or the user cannot edit.
                        _nwsDataObject.DataTimestamps.CircuitsTimestamp = serverDataTimestamp;
                    }
                }

                return sharingLog;
            }
            catch (Exception ex)
            {
                // The error is appended to whatever log text already exists, so earlier sync
                // messages are kept in both the error log and the returned string.
                sharingLog = sharingLog + Environment.NewLine + $"SyncCircuits Error: {ex}";
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }

        /// <summary>
        /// Follows the same steps as SyncCircuits, using the neighbour congregations document and
        /// the PublicSpeakerCongregationsTimestamp fields.
        /// </summary>
        private async Task<string> SyncPublicSpeakerCongregations(long serverDataTimestamp, dynamic timestampsUpdated)
        {

            string sharingLog = "";
            string decryptedCompressedData = "";

            try
            {
                // A repeated congregation ID makes ToDictionary throw, which ends this sync in the
                // catch block.
                Dictionary<string, object> localDataDictionary = _nwsDataObject.PublicSpeakerCongregations.ToDictionary<PublicSpeakerCongregation, string, object>(x => x.ID.ToString(), x => x);

                List<dynamic> listOfInsertedObjects, notUpdatedList;

                // get the shared object's collection
                DocumentSnapshot snapshot = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_NEIGHBOR_CONGREGATIONS).GetSnapshotAsync();

                (sharingLog, decryptedCompressedData, listOfInsertedObjects, notUpdatedList) = SyncSpecificSharedDataList(snapshot, localDataDictionary);

                // save log
                if (!string.IsNullOrWhiteSpace(sharingLog))
                {
                    sharingLog = $"{sharingLog}{Environment.NewLine}";
                }

                // When this message is non-blank, no congregations are inserted and the local
                // timestamp stays as it was.
                if (!string.IsNullOrWhiteSpace(decryptedCompressedData))
                {
                    // save sharing log
                    sharingLog = sharingLog + $"{decryptedCompressedData}{Environment.NewLine}";
                }
                else
                {
                    // add new items from the List<object> to _nwsDataObject.PublicSpeakerCongregations
                    foreach (dynamic declaredObj in listOfInsertedObjects)
                    {
                        // The JSON round trip converts each dynamic item into a typed
                        // PublicSpeakerCongregation before it is added locally.
                        dynamic obj = JsonConvert.SerializeObject(declaredObj);
                        PublicSpeakerCongregation model = JsonConvert.DeserializeObject<PublicSpeakerCongregation>(obj);
                        _nwsDataObject.AddUpdatePublicSpeakerCongregation(model, true);
                    }

                    // Now update the timestamps but that will only work if current user can edit shared data
                    if (notUpdatedList.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.PublicSpeakerCongregation))
                    {
                        // The fresh timestamp is recorded before the upload, both locally and on
                        // the caller's timestampsUpdated object.
                        _nwsDataObject.DataTimestamps.PublicSpeakerCongregationsTimestamp = HelperMethods.GetTimestampUtcNow;
                        timestampsUpdated.PublicSpeakerCongregationsTimestamp = _nwsDataObject.DataTimestamps.PublicSpeakerCongregationsTimestamp;

                        // update cloud public speaker congregation records with what was not updated
                        (bool couldWeCompress, string encryptedData) = CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.PublicSpeakerCongregations.GroupBy(x => x.ID).Select(x => x.First()).ToList(), jsonSettings));
                        if (couldWeCompress)
                        {
                            // The neighbour congregations document is overwritten with just the
                            // encrypted data field.
                            await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_NEIGHBOR_CONGREGATIONS).SetAsync(new { data = encryptedData });
                        }
                        else
                        {
                            // This replaces, rather than appends to, the log text built earlier in
                            // this call.
                            sharingLog = $"{_nwsDataObject.ProgramUI.DataCouldNotBeEncrypted}: {encryptedData}";
                        }
                    }
                    else
                    {
                        // With nothing to push back or no edit access, the local timestamp simply
                        // follows the server's.
                        _nwsDataObject.DataTimestamps.PublicSpeakerCongregationsTimestamp = serverDataTimestamp;
                    }
                }

                return sharingLog;
            }
            catch (Exception ex)
            {
                // The error is appended to earlier log text, written to the error log, and
                // returned instead of being rethrown.
                sharingLog = sharingLog + Environment.NewLine + $"SyncPublicSpeakerCongregations Error: {ex}";
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }

        /// <summary>
        /// Uses the same steps as the other two methods, with public speakers stored as Person
        /// objects and the public speakers document and timestamp fields.
        /// </summary>
        private async Task<string> SyncPublicSpeakers(long serverDataTimestamp, dynamic timestampsUpdated)
        {

            string sharingLog = "";
            string decryptedCompressedData = "";

            try
            {
                // Speakers are keyed by ID string, so a repeated ID throws here and the error is
                // logged by the catch block.
                Dictionary<string, object> localDataDictionary = _nwsDataObject.PublicSpeakers.ToDictionary<Person, string, object>(x => x.ID.ToString(), x => x);

                List<dynamic> listOfInsertedObjects, notUpdatedList;

                // get the shared object's collection
                DocumentSnapshot snapshot = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_PUBLIC_SPEAKERS).GetSnapshotAsync();

                (sharingLog, decryptedCompressedData, listOfInsertedObjects, notUpdatedList) = SyncSpecificSharedDataList(snapshot, localDataDictionary);

                // save log
                if (!string.IsNullOrWhiteSpace(sharingLog))
                {
                    sharingLog = $"{sharingLog}{Environment.NewLine}";
                }

                // A non-blank message leaves the local speakers and their timestamp untouched.
                if (!string.IsNullOrWhiteSpace(decryptedCompressedData))
                {
                    // save sharing log
                    sharingLog = sharingLog + $"{decryptedCompressedData}{Environment.NewLine}";
                }
                else
                {
                    // add new items from the List<object> to _nwsDataObject.PublicSpeakers
                    foreach (dynamic declaredObj in listOfInsertedObjects)
                    {
                        // Each inserted item is round-tripped through JSON so it can be added as a
                        // typed Person.
                        dynamic obj = JsonConvert.SerializeObject(declaredObj);
                        Person model = JsonConvert.DeserializeObject<Person>(obj);
                        _nwsDataObject.AddUpdatePublicSpeaker(model, true);
                    }

                    // Now update the timestamps but that will only work if current user can edit shared data
                    if (notUpdatedList.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.PublicSpeaker))
                    {
                        // The new timestamp is set before compression and upload, so a later
                        // failure does not roll it back.
                        _nwsDataObject.DataTimestamps.PublicSpeakersTimestamp = HelperMethods.GetTimestampUtcNow;
                        timestampsUpdated.PublicSpeakersTimestamp = _nwsDataObject.DataTimestamps.PublicSpeakersTimestamp;

                        // update cloud public speaker records with what was not updated
                        (bool couldWeCompress, string encryptedData) = CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.PublicSpeakers.GroupBy(x => x.ID).Select(x => x.First()).ToList(), jsonSettings));
                        if (couldWeCompress)
                        {
                            // The public speakers document is replaced by a single encrypted data
                            // field.
                            await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_PUBLIC_SPEAKERS).SetAsync(new { data = encryptedData });
                        }
                        else
                        {
                            // Earlier log text from this call is overwritten by the encryption
                            // failure message.
                            sharingLog = $"{_nwsDataObject.ProgramUI.DataCouldNotBeEncrypted}: {encryptedData}";
                        }
                    }
                    else
                    {
                        // The server's timestamp is adopted when no upload takes place.
                        _nwsDataObject.DataTimestamps.PublicSpeakersTimestamp = serverDataTimestamp;
                    }
                }

                return sharingLog;
            }
            catch (Exception ex)
            {
                // Errors are appended to existing log text and returned, so the caller receives
                // them as ordinary log output.
                sharingLog = sharingLog + Environment.NewLine + $"SyncPublicSpeakers Error: {ex}";
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }
    }
}
