/*
 * Keeps four record collections on the congregation view model in step with their saved and shared
 * state: public speaker requests, meeting attendance records, literature items and literature
 * requests. Each collection follows the same pattern. An add-or-update method replaces a record
 * with a matching ID or appends it on the UI dispatcher, and a changed handler re-stamps an edited
 * record. Both paths set the collection's timestamp and copy it onto the record, set a FlagState
 * number and call StartResetSaveTimer. Local edits also call StartSendSharedDataTimer when
 * congregation sharing is on, while records that arrive from sharing keep their own timestamps.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Threading;
using MicroMvvm;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System.Net.Http;
using System.Net.NetworkInformation;
using Application = System.Windows.Application;
using NWS_Desktop.Models;

    public sealed partial class CongregationDataViewModel : ObservableObject
    {
        #region PublicSpeakerRequests

        /// <summary>
        /// Upserts a speaker request by ID. The argument object itself goes into the collection,
        /// replacing any record with the same ID, and it is subscribed to PropertyChangeHandler14
        /// before insertion.
        /// </summary>
        public void AddUpdatePublicSpeakerRequest(PublicSpeakerRequest publicSpeakerRequest, bool fromSharing)
        {
            publicSpeakerRequest.PropertyChanged += PropertyChangeHandler14;

            // ObservableCollection changes bound to WPF views must run on the dispatcher thread.
            // Invoke blocks until the delegate finishes, so the steps below see the updated
            // collection.
            Application.Current.Dispatcher.Invoke(delegate
            {
                // The index is found through FirstOrDefault and then IndexOf on the existing
                // object. The result is -1 when no record has this ID, which selects Add instead
                // of replacing in place.
                var index = PublicSpeakerRequests.FirstOrDefault(x => x.ID == publicSpeakerRequest.ID) is { } existingRecord
                    ? PublicSpeakerRequests.IndexOf(existingRecord)
                    : -1;

                if (index != -1)
                {
                    PublicSpeakerRequests[index] = publicSpeakerRequest;
                }
                else
                {
                    PublicSpeakerRequests.Add(publicSpeakerRequest);
                }
            });

            // A record that came from sharing keeps the Timestamp it arrived with and does not
            // start a send. Only local adds are stamped and queued for sharing.
            if (!fromSharing)
            {
                DataTimestamps.PublicSpeakerRequestsTimestamp = HelperMethods.GetTimestampUtcNow;
                // The collection timestamp and the record timestamp get the same value, so the
                // newest record always matches DataTimestamps.PublicSpeakerRequestsTimestamp.
                publicSpeakerRequest.Timestamp = DataTimestamps.PublicSpeakerRequestsTimestamp;

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
            }

            FlagState16 = true;
            StartResetSaveTimer();
            // The record's own Deleted flag is passed to the log, so an upsert of an already
            // deleted request is logged as a delete.
            LogWriter.WriteAddUpdateDeleteDataLog(this, publicSpeakerRequest, publicSpeakerRequest.Deleted, fromSharing);
            
            RaisePropertyChanged(nameof(PublicSpeakerRequests));
            // Both the collection and the derived PublicSpeakerRequestsList are raised, because
            // consumers may bind to either.
            RaisePropertyChanged(nameof(PublicSpeakerRequestsList));
            SetShowPublicSpeakerSharingWarnings();
        }

        /// <summary>
        /// Runs for an edit to an existing speaker request. It re-stamps that record and the
        /// collection with the current UTC timestamp, then does the same sharing, flag and save
        /// steps as a local add. It does not log.
        /// </summary>
        private void PublicSpeakerRequestChanged(object sender, PropertyChangedEventArgs e)
        {
            var publicSpeakerRequest = (PublicSpeakerRequest)sender;
            DataTimestamps.PublicSpeakerRequestsTimestamp = HelperMethods.GetTimestampUtcNow;
            publicSpeakerRequest.Timestamp = DataTimestamps.PublicSpeakerRequestsTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }

            FlagState16 = true;
            StartResetSaveTimer();
            
            RaisePropertyChanged(nameof(PublicSpeakerRequestsList));
            SetShowPublicSpeakerSharingWarnings();
        }

        /// <summary>
        /// Gives every speaker request one shared fresh timestamp and sets the collection timestamp
        /// to the same value.
        /// </summary>
        public void UpdateAllPublicSpeakerRequestsTimestamp()
        {
            DataTimestamps.PublicSpeakerRequestsTimestamp = HelperMethods.GetTimestampUtcNow;
            // The loop walks a ToList copy, so a collection change triggered while timestamps are
            // assigned cannot invalidate the enumerator.
            var updatePublicSpeakerRequests = PublicSpeakerRequests.ToList();
            foreach (var publicSpeakerRequest in updatePublicSpeakerRequests)
            {
                publicSpeakerRequest.Timestamp = DataTimestamps.PublicSpeakerRequestsTimestamp;
            }
        }

        /// <summary>
        /// Deletes each request whose RequesterCongregationID differs from this congregation's ID,
        /// through DeletePublicSpeakerRequest. Requests this congregation made itself are kept.
        /// </summary>
        public void ClearAllIncomingPublicSpeakerRequests()
        {
            foreach (var publicSpeakerRequest in PublicSpeakerRequestsList.Where(x => x.RequesterCongregationID != Congregation.ID))
            {
                DeletePublicSpeakerRequest(publicSpeakerRequest.ID);
            }

            FlagState16 = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Empties the collection directly, without marking records deleted or logging them.
        /// </summary>
        public void ClearAllPublicSpeakerRequests(bool pullData = false)
        {
            PublicSpeakerRequests.Clear();

            // The collection timestamp becomes -1 when pullData is true and 0 otherwise. The
            // caller chooses which of these two reset values is stored.
            if (pullData)
            {
                DataTimestamps.PublicSpeakerRequestsTimestamp = -1;
            }
            else
            {
                DataTimestamps.PublicSpeakerRequestsTimestamp = 0;
            }

            FlagState16 = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Picks a speaker request ID that no current record uses. Candidates come from
        /// Random.Next(1000000, 9999999), with up to 10000 tries.
        /// </summary>
        public int PublicSpeakerRequestsNextID()
        {
            for (var i = 0; i < 10000; i++)
            {
                var tempID = Random.Next(1000000, 9999999);
                if (!PublicSpeakerRequests.Any(x => x.ID == tempID))
                {
                    return tempID;
                }
            }

            // If all 10000 candidates collide, a further random value is returned without checking
            // it against existing IDs.
            return Random.Next(1000000, 9999999);
        }

        /// <summary>
        /// Builds a label for log entries. It is the request's Date in invariant-culture yyyy-MM-dd
        /// form, a hyphen, then RequestedCongregationID. An ID with no match in
        /// PublicSpeakerRequestsList gives "NONE".
        /// </summary>
        public string GetPublicSpeakerRequestLogName(int id)
        {

            var publicSpeakerRequest = PublicSpeakerRequestsList.FirstOrDefault(x => x.ID == id);
            return publicSpeakerRequest is null ? "NONE" : $"{publicSpeakerRequest.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}-{publicSpeakerRequest.RequestedCongregationID}";
        }
        #endregion
        #region MeetingAttendanceRecords

        /// <summary>
        /// Upserts an attendance record by ID in the same way as speaker requests. It subscribes
        /// PropertyChangeHandler16 and sets FlagState10.
        /// </summary>
        public void AddUpdateMeetingAttendanceRecord(MeetingAttendanceRecord meetingAttendanceRecord, bool fromSharing)
        {
            meetingAttendanceRecord.PropertyChanged += PropertyChangeHandler16;

            Application.Current.Dispatcher.Invoke(delegate
            {
                var index = MeetingAttendanceRecords.FirstOrDefault(x => x.ID == meetingAttendanceRecord.ID) is { } existingRecord
                    ? MeetingAttendanceRecords.IndexOf(existingRecord)
                    : -1;

                if (index != -1)
                {
                    MeetingAttendanceRecords[index] = meetingAttendanceRecord;
                }
                else
                {
                    MeetingAttendanceRecords.Add(meetingAttendanceRecord);
                }
            });

            // Only local changes stamp the record and start a shared-data send. Shared-in records
            // keep their timestamps.
            if (!fromSharing)
            {
                DataTimestamps.MeetingAttendanceRecordsTimestamp = HelperMethods.GetTimestampUtcNow;
                meetingAttendanceRecord.Timestamp = DataTimestamps.MeetingAttendanceRecordsTimestamp;

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
            }

            // Unlike the other collections, the deleted flag passed to the log is always false
            // here, whatever the record holds.
            LogWriter.WriteAddUpdateDeleteDataLog(this, meetingAttendanceRecord, false, fromSharing);
            FlagState10 = true;
            StartResetSaveTimer();
            RaisePropertyChanged("MeetingAttendanceRecords");
        }

        /// <summary>
        /// Re-stamps an edited attendance record and the collection timestamp, then sets
        /// FlagState10 and starts the save timer. It also sets
        /// DiagnosticsReport.MeetingAttendanceRecords, which no other handler here touches.
        /// </summary>
        private void MeetingAttendanceRecordChanged(object sender, PropertyChangedEventArgs e)
        {
            MeetingAttendanceRecord meetingAttendanceRecord = (MeetingAttendanceRecord)sender;
            DataTimestamps.MeetingAttendanceRecordsTimestamp = HelperMethods.GetTimestampUtcNow;
            meetingAttendanceRecord.Timestamp = DataTimestamps.MeetingAttendanceRecordsTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }

            FlagState10 = true;
            StartResetSaveTimer();
            DiagnosticsReport.MeetingAttendanceRecords = true;
        }

        /// <summary>
        /// Sets one fresh timestamp on the collection and copies it onto every attendance record.
        /// The loop walks a snapshot list.
        /// </summary>
        public void UpdateAllMeetingAttendanceRecordsTimestamp()
        {
            DataTimestamps.MeetingAttendanceRecordsTimestamp = HelperMethods.GetTimestampUtcNow;
            var updateMeetingAttendanceRecords = MeetingAttendanceRecords.ToList();
            foreach (var meetingAttendanceRecord in updateMeetingAttendanceRecords)
            {
                meetingAttendanceRecord.Timestamp = DataTimestamps.MeetingAttendanceRecordsTimestamp;
            }
        }

        /// <summary>
        /// Clears attendance records. The collection timestamp becomes -1 when pullData is true and
        /// 0 otherwise, then FlagState10 is set and the save timer started.
        /// </summary>
        public void ClearAllMeetingAttendanceRecords(bool pullData = false)
        {
            MeetingAttendanceRecords.Clear();

            if (pullData)
            {
                DataTimestamps.MeetingAttendanceRecordsTimestamp = -1;
            }
            else
            {
                DataTimestamps.MeetingAttendanceRecordsTimestamp = 0;
            }

            FlagState10 = true;
            StartResetSaveTimer();
        }
        #endregion        
        #region LiteratureItems

        /// <summary>
        /// Upserts a literature item by ID. It subscribes PropertyChangeHandler18, stamps local
        /// changes and sets FlagState12.
        /// </summary>
        public void AddUpdateLiteratureItem(LiteratureItem literatureItem, bool fromSharing)
        {
            literatureItem.PropertyChanged += PropertyChangeHandler18;
            Application.Current.Dispatcher.Invoke(delegate
            {
                var index = LiteratureItems.FirstOrDefault(x => x.ID == literatureItem.ID) is { } existingRecord
                    ? LiteratureItems.IndexOf(existingRecord)
                    : -1;

                if (index != -1)
                {
                    LiteratureItems[index] = literatureItem;
                }
                else
                {
                    LiteratureItems.Add(literatureItem);
                }
            });

            if (!fromSharing)
            {
                DataTimestamps.LiteratureItemsTimestamp = HelperMethods.GetTimestampUtcNow;
                literatureItem.Timestamp = DataTimestamps.LiteratureItemsTimestamp;

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
            }

            FlagState12 = true;
            StartResetSaveTimer();
            // The item's Deleted value goes to the log, so re-adding a deleted item logs it as a
            // delete.
            LogWriter.WriteAddUpdateDeleteDataLog(this, literatureItem, literatureItem.Deleted, fromSharing);
            RaisePropertyChanged("LiteratureItems");
            RaisePropertyChanged("LiteratureItemsList");
        }

        /// <summary>
        /// Re-stamps an edited literature item and the collection with the current UTC time. It
        /// starts a send when sharing is on, then sets FlagState12 and the save timer.
        /// </summary>
        private void LiteratureItemChanged(object sender, PropertyChangedEventArgs e)
        {
            var literatureItem = (LiteratureItem)sender;
            DataTimestamps.LiteratureItemsTimestamp = HelperMethods.GetTimestampUtcNow;
            literatureItem.Timestamp = DataTimestamps.LiteratureItemsTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }

            FlagState12 = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Marks a literature item deleted by ID. An unknown ID does nothing at all: no timestamp,
        /// flag or save.
        /// </summary>
        public void DeleteLiteratureItem(int id)
        {
            var literatureItem = LiteratureItems.FirstOrDefault(x => x.ID == id);
            if (literatureItem is not null)
            {
                // One timestamp is taken and used for both the collection and the item's Delete
                // call, so the deletion time matches the collection timestamp.
                var timestamp = HelperMethods.GetTimestampUtcNow;
                DataTimestamps.LiteratureItemsTimestamp = timestamp;

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }

                // The log is written before Delete runs on the item. The item stays in
                // LiteratureItems, and only its own state is changed by Delete.
                LogWriter.WriteAddUpdateDeleteDataLog(this, literatureItem, true);
                literatureItem.Delete(timestamp);
                
                FlagState12 = true;
                StartResetSaveTimer();
                RaisePropertyChanged("LiteratureItems");
                RaisePropertyChanged("LiteratureItemsList");
            }
        }

        /// <summary>
        /// Literature item IDs are drawn from Random.Next(101000, 999999), a smaller range than the
        /// request IDs. There are up to 10000 tries for an unused value, then an unchecked
        /// fallback.
        /// </summary>
        public int LiteratureItemsNextID()
        {
            for (var i = 0; i < 10000; i++)
            {
                var tempID = Random.Next(101000, 999999);
                if (!LiteratureItems.Any(x => x.ID == tempID))
                {
                    return tempID;
                }
            }

            return Random.Next(101000, 999999);
        }

        /// <summary>
        /// Stamps every literature item with one fresh timestamp, matching the collection
        /// timestamp. The loop walks a copy of the list.
        /// </summary>
        public void UpdateAllLiteratureItemsTimestamp()
        {
            DataTimestamps.LiteratureItemsTimestamp = HelperMethods.GetTimestampUtcNow;
            var updateLiteratureItems = LiteratureItems.ToList();
            foreach (var literatureItem in updateLiteratureItems)
            {
                literatureItem.Timestamp = DataTimestamps.LiteratureItemsTimestamp;
            }
        }

        /// <summary>
        /// Clears literature items without deleting or logging each one. The collection timestamp
        /// becomes -1 for pullData and 0 otherwise.
        /// </summary>
        public void ClearAllLiteratureItems(bool pullData = false)
        {
            LiteratureItems.Clear();

            if (pullData)
            {
                DataTimestamps.LiteratureItemsTimestamp = -1;
            }
            else
            {
                DataTimestamps.LiteratureItemsTimestamp = 0;
            }

            FlagState12 = true;
            StartResetSaveTimer();
        }
        #endregion
        #region LiteratureRequests

        /// <summary>
        /// Load Literature Requests
        /// </summary>
        /// <param name="restoreFromBackup">restore from backup if there is an error loading</param>
        /// <returns>
        /// true if the file is loading correctly 
        /// false if when an error occurs
        /// </returns>
        public (bool, string) LoadLiteratureRequests(bool restoreFromBackup)
        {
            // Any exception from reading the file or adding records is caught and returned as a
            // false result with the exception text. Records added before the failure remain in the
            // collection.
            try
            {
                // The restoreFromBackup flag is passed straight to FileReader along with the data
                // folder.
                var literatureRequestsFromFile = FileReader.LoadLiteratureRequests(ProgramConstants.MY_DATA_FOLDER, restoreFromBackup);

                foreach (var literatureRequest in literatureRequestsFromFile)
                {
                    // Expired requests are logged and skipped instead of loaded. FlagState11 is
                    // set and the save timer started for each one.
                    if (CongregationSharingHelpers.HasDataExpired(literatureRequest.ExpiryDate))
                    {
                        LogWriter.WriteExpiredDataLog(this, literatureRequest);
                        FlagState11 = true;
                        StartResetSaveTimer();
                        continue;
                    }

                    // Only kept records are subscribed to PropertyChangeHandler17 and added.
                    // Adding does not check for an ID already in the collection.
                    literatureRequest.PropertyChanged += PropertyChangeHandler17;

                    // Each record is added in its own dispatcher call so the bound collection
                    // changes on the UI thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        LiteratureRequests.Add(literatureRequest);
                    });
                }

                RaisePropertyChanged("LiteratureRequests");
                RaisePropertyChanged("LiteratureRequestsList");
                // On success the message part of the tuple is empty.
                return (true, "");
            }
            catch (Exception e)
            {
                return (false, "LoadLiteratureRequests Error: " + e);
            }
        }

        /// <summary>
        /// Upserts a literature request by ID. It follows the same steps as literature items, but
        /// uses PropertyChangeHandler17 and FlagState11.
        /// </summary>
        public void AddUpdateLiteratureRequest(LiteratureRequest literatureRequest, bool fromSharing)
        {
            literatureRequest.PropertyChanged += PropertyChangeHandler17;
            Application.Current.Dispatcher.Invoke(delegate
            {
                var index = LiteratureRequests.FirstOrDefault(x => x.ID == literatureRequest.ID) is { } existingRecord
                    ? LiteratureRequests.IndexOf(existingRecord)
                    : -1;

                if (index != -1)
                {
                    LiteratureRequests[index] = literatureRequest;
                }
                else
                {
                    LiteratureRequests.Add(literatureRequest);
                }
            });

            // Shared-in requests keep their received Timestamp and do not start a send. Local ones
            // are stamped with the new collection timestamp.
            if (!fromSharing)
            {
                DataTimestamps.LiteratureRequestsTimestamp = HelperMethods.GetTimestampUtcNow;
                literatureRequest.Timestamp = DataTimestamps.LiteratureRequestsTimestamp;

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
            }

            FlagState11 = true;
            StartResetSaveTimer();
            LogWriter.WriteAddUpdateDeleteDataLog(this, literatureRequest, literatureRequest.Deleted, fromSharing);
            RaisePropertyChanged("LiteratureRequests");
            RaisePropertyChanged("LiteratureRequestsList");
        }

        /// <summary>
        /// Re-stamps an edited literature request and the collection timestamp, starts a send when
        /// sharing is enabled, then sets FlagState11 and starts the save timer.
        /// </summary>
        private void LiteratureRequestChanged(object sender, PropertyChangedEventArgs e)
        {
            var literatureRequest = (LiteratureRequest)sender;
            DataTimestamps.LiteratureRequestsTimestamp = HelperMethods.GetTimestampUtcNow;
            literatureRequest.Timestamp = DataTimestamps.LiteratureRequestsTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }

            FlagState11 = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Soft-deletes a literature request by ID using one timestamp for the collection and the
        /// Delete call. A missing ID is ignored.
        /// </summary>
        public void DeleteLiteratureRequest(int id)
        {
            var literatureRequest = LiteratureRequests.FirstOrDefault(x => x.ID == id);
            if (literatureRequest is not null)
            {
                var timestamp = HelperMethods.GetTimestampUtcNow;
                DataTimestamps.LiteratureRequestsTimestamp = timestamp;

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }

                // Logging happens before Delete, and the request is left in LiteratureRequests.
                LogWriter.WriteAddUpdateDeleteDataLog(this, literatureRequest, true);
                literatureRequest.Delete(timestamp);
                
                FlagState11 = true;
                StartResetSaveTimer();
                RaisePropertyChanged("LiteratureRequests");
                RaisePropertyChanged("LiteratureRequestsList");
            }
        }

        /// <summary>
        /// Same ID search as speaker requests. It makes up to 10000 random draws between 1000000
        /// and 9999999 that avoid existing request IDs, then returns an unchecked draw.
        /// </summary>
        public int LiteratureRequestsNextID()
        {
            for (var i = 0; i < 10000; i++)
            {
                var tempID = Random.Next(1000000, 9999999);
                if (!LiteratureRequests.Any(x => x.ID == tempID))
                {
                    return tempID;
                }
            }

            return Random.Next(1000000, 9999999);
        }

        /// <summary>
        /// Sets one new timestamp on the collection and on every literature request, iterating a
        /// snapshot list.
        /// </summary>
        public void UpdateAllLiteratureRequestsTimestamp()
        {
            DataTimestamps.LiteratureRequestsTimestamp = HelperMethods.GetTimestampUtcNow;
            var updateLiteratureRequests = LiteratureRequests.ToList();
            foreach (var literatureRequest in updateLiteratureRequests)
            {
                literatureRequest.Timestamp = DataTimestamps.LiteratureRequestsTimestamp;
            }
        }

        /// <summary>
        /// Clears literature requests directly. The collection timestamp becomes -1 when pullData
        /// is true and 0 otherwise, then FlagState11 is set and the save timer started.
        /// </summary>
        public void ClearAllLiteratureRequests(bool pullData = false)
        {
            LiteratureRequests.Clear();

            if (pullData)
            {
                DataTimestamps.LiteratureRequestsTimestamp = -1;
            }
            else
            {
                DataTimestamps.LiteratureRequestsTimestamp = 0;
            }

            FlagState11 = true;
            StartResetSaveTimer();
        }
        #endregion
        #region Persons
        #endregion
    }
